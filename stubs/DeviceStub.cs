// Stub: a simple stand-in for the controller for the example host, not a device driver.
// It executes nothing; it only reports to the editor the state of the program given to it.
using System;
using System.Threading;
using System.Threading.Tasks;
using Tumbleweed.Models;

namespace Tumbleweed.Stubs
{
    /// <summary>
    /// Stand-in for the controller device. From Run until Stop it reports, twice a second, the
    /// state of the program it was given: the saved bytecode from its hash on, the layout that
    /// ProjectViewModel.UpdateAlgorithmState reads.
    /// </summary>
    public class DeviceStub
    {
        /// <summary>
        /// The hash follows the 20-byte heading of the bytecode.
        /// </summary>
        const int OffsetOfBytecodeHash = 20;

        readonly AlgorithmEditor editor;
        CancellationTokenSource running;

        public DeviceStub(AlgorithmEditor editor)
        {
            this.editor = editor;
        }

        public async void Run(byte[] bytecode)
        {
            Stop();
            running = new CancellationTokenSource();
            var token = running.Token;
            var state = new AlgorithmState { BytecodeData = bytecode[OffsetOfBytecodeHash..] };
            try
            {
                while (true)
                {
                    state.Timestamp = DateTime.Now;
                    await editor.UpdateAlgorithmStateAsync(state, token);
                    await Task.Delay(500, token);
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        public void Stop()
        {
            running?.Cancel();
            running = null;
        }
    }
}
