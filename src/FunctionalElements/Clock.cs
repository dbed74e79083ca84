/*
 * Models a clock element on a diagram. It keeps a Unix time in UTC as a long, raising a changing
 * notification through the owning diagram entity before each real change and a changed
 * notification after it. When compiled, it writes the base element's bytecode followed by one long
 * value.
 */
using System.Collections.Generic;
using Tumbleweed.Helpers;
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    /// <summary>
    /// Часы
    /// </summary>
    internal sealed class Clock : FunctionalElement
    {
        public static string TypeNameForLibrary => "Часы";

        public static string TypeNameForPropertiesDialogTitle => "Часы";

        public static string HelpTopic => "chasy.htm";

        long unixTimeUTC;
        public long UnixTimeUTC
        {
            get => unixTimeUTC;
            set
            {
                if (unixTimeUTC != value)
                {
                    DiagramEntity.NotifyPropertyChanging(nameof(UnixTimeUTC));
                    unixTimeUTC = value;
                    NotifyPropertyChanged(nameof(UnixTimeUTC));
                }
            }
        }

        public override Bytecode.FunctionID FunctionID => Bytecode.FunctionID.Clock;

        public Clock(DiagramClockViewModel parent) : base(parent) { }

        public override void ToBytecode(Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);
            // Always appends 0L here; the stored UnixTimeUTC is not read during compilation.
            bytecode.Add(0L);
        }
    }
}
