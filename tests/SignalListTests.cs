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
        // При открытии проекта (ProjectViewModel.Initialize) блок входного сигнала находит номер
        // своего сигнала по типу и SignalID из файла (Signal.FromXElement), а компилятор по этому
        // номеру пишет SignalID в байт-код (SourceSignal.ToBytecode). Номер должен вести обратно к
        // тому же сигналу: нумерация сквозная по обоим спискам, одинаковые ID дискретного и
        // аналогового сигналов не путаются, и от прежде открытого проекта ничего не остаётся.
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
