/*
 * Plain data holder for a device project: capacity limits with defaults, names, a timestamp, the
 * compiled bytecode and diagram as raw bytes, and four typed signal lists; it has no behaviour.
 */
using System;
using System.Collections.Generic;

namespace Tumbleweed.Models
{
    public class Project
    {
        /// <summary>
        /// Every signal carries an ID and a name; device signals add a Number and an IsUsed flag
        /// that starts true, algorithm signals add nothing, and the empty leaf classes only give
        /// each list its own element type.
        /// </summary>
        public abstract class Signal
        {
            public UInt32 ID;
            public String Name;
        }

        public abstract class DeviceSignal : Signal
        {
            public UInt32 Number;
            public Boolean IsUsed = true;
        }

        public abstract class AlgorithmSignal : Signal
        {
        }

        public class DeviceBinaryInputSignal : DeviceSignal
        {
            
        }
        public class DeviceAnalogInputSignal : DeviceSignal
        {

        }
        
        public class AlgorithmBinaryOutputSignal : AlgorithmSignal
        {

        }
        public class AlgorithmAnalogOutputSignal : AlgorithmSignal
        {

        }

        public UInt32 MaxNumberOfFunctionalElementsPerSheet = 200;
        public UInt32 MaxTotalNumberOfFunctionalElements = 1000;
        public UInt32 MaxNumberOfAnalogOutputSignals = 100;
        public UInt32 MaxNumberOfBinaryOutputSignals = 100;
        public UInt32 MaxBytecodeSize = 100000;
        public UInt32 MaxDiagramSize = 100000;
        public UInt32 DeviceCycleMs = 4;

        public String ProjectName;
        public String DeviceName;
        
        public DateTime Timestamp;

        public byte[] Bytecode;
        public byte[] Diagram;

        /// <summary>
        /// The lists start null, so code that fills a project must create them before adding
        /// signals.
        /// </summary>
        public List<DeviceBinaryInputSignal> 
            DeviceBinaryInputSignals;
        public List<DeviceAnalogInputSignal> 
            DeviceAnalogInputSignals;
        public List<AlgorithmBinaryOutputSignal> 
            AlgorithmBinaryOutputSignals;
        public List<AlgorithmAnalogOutputSignal> 
            AlgorithmAnalogOutputSignals;
    }
}
