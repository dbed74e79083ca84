using System;
using System.Collections.Generic;
using Tumbleweed.FunctionalElements;
using Tumbleweed.Models;
using Tumbleweed.ViewModels;
using Xunit;

namespace Tumbleweed.Tests
{
    public class SignalListTests
    {
        // On opening a project (ProjectViewModel.Initialize) an input signal block finds the number
        // of its signal by kind and SignalID from the file (Signal.FromXElement), and the compiler uses that
        // number to write the SignalID into the bytecode (SourceSignal.ToBytecode). The number must lead back to
        // the same signal: numbering runs through both lists, equal IDs of a digital and an
        // analog signal are not confused, and nothing is left over from a previously opened project.
        [Fact]
        public void ElementIndexLeadsBackToTheSignalOfItsKindAndId()
        {
            SignalListViewModel.Initialize(MakeProject(5));
            SignalListViewModel.Initialize(MakeProject(7));

            foreach ((Type type, int id) in new[] { (typeof(BinarySourceSignal), 7), (typeof(AnalogSourceSignal), 7) })
            {
                SignalListViewModel.Signal found = SignalListViewModel.GetSignalByElementIndex(
                    SignalListViewModel.GetSignalByTypeAndID(id, type).ElementIndex);

                Assert.Equal((type, id), (found.SignalType, found.SignalID));
            }
        }

        static Project MakeProject(uint id)
        {
            return new Project
            {
                DeviceBinaryInputSignals = new List<Project.DeviceBinaryInputSignal> { new Project.DeviceBinaryInputSignal { ID = id, Name = "Пуск" } },
                DeviceAnalogInputSignals = new List<Project.DeviceAnalogInputSignal> { new Project.DeviceAnalogInputSignal { ID = id, Name = "Ua" } }
            };
        }
    }
}
