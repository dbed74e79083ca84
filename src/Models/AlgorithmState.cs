/*
 * Holds a byte array together with the time it was recorded, as two public fields.
 */
using System;

namespace Tumbleweed.Models
{
    public class AlgorithmState
    {
        public DateTime Timestamp;
        public byte[] BytecodeData;
    }
}
