/*
 * A PID controller block holding seven tunable doubles as notifying properties: three gains, the
 * control cycle, the setpoint and the output bounds. ToBytecode writes the common header, the
 * first eight function arguments in order, the data type of output connector 0 and three float
 * zeros.
 */
using System.Collections.Generic;
using Tumbleweed.Helpers;
using static Tumbleweed.Helpers.Bytecode;
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    internal sealed class PIDController : FunctionalElement
    {
        public static string TypeNameForLibrary => @"ПИД-регулятор";
        public static string TypeNameForPropertiesDialogTitle => @"ПИД-регулятор";
        public static string HelpTopic => @"blok__pid_regulyator_.htm";

        /// <summary>
        /// The three gains start at 1; the control cycle, the setpoint and both bounds start at 0.
        /// </summary>
        private double proportionalCoefficient = 1;
        private double integralCoefficient = 1;
        private double derivativeCoefficient = 1;
        private double controlCycle;
        private double setpoint;
        private double ymin;
        private double ymax;

        public override FunctionID FunctionID => FunctionID.PIDController;

        public double ProportionalCoefficient
        {
            get
            {
                return proportionalCoefficient;
            }
            set
            {
                // This is a plain != on doubles, so assigning NaN always counts as a change,
                // because NaN never equals itself. Each NaN assignment therefore raises a
                // notification.
                if (proportionalCoefficient != value)
                {
                    // Only the changed notification is raised here;
                    // DiagramEntity.NotifyPropertyChanging is not called before the write.
                    proportionalCoefficient = value;
                    NotifyPropertyChanged("ProportionalCoefficient");
                }
            }
        }

        public double IntegralCoefficient
        {
            get
            {
                return integralCoefficient;
            }
            set
            {
                if (integralCoefficient != value)
                {
                    integralCoefficient = value;
                    NotifyPropertyChanged("IntegralCoefficient");
                }
            }
        }

        public double DerivativeCoefficient
        {
            get
            {
                return derivativeCoefficient;
            }
            set
            {
                if (derivativeCoefficient != value)
                {
                    derivativeCoefficient = value;
                    NotifyPropertyChanged("DerivativeCoefficient");
                }
            }
        }

        public double ControlCycle
        {
            get
            {
                return controlCycle;
            }
            set
            {
                // Any double is accepted, including zero and negative values.
                if (controlCycle != value)
                {
                    controlCycle = value;
                    NotifyPropertyChanged("ControlCycle");
                }
            }
        }

        public double Setpoint
        {
            get
            {
                return setpoint;
            }
            set
            {
                if (setpoint != value)
                {
                    setpoint = value;
                    NotifyPropertyChanged("Setpoint");
                }
            }
        }

        public double Ymin
        {
            get
            {
                return ymin;
            }
            set
            {
                // No ordering against Ymax is enforced, so Ymin may end up greater than Ymax.
                if (ymin != value)
                {
                    ymin = value;
                    NotifyPropertyChanged("Ymin");
                }
            }
        }

        public double Ymax
        {
            get
            {
                return ymax;
            }
            set
            {
                if (ymax != value)
                {
                    ymax = value;
                    NotifyPropertyChanged("Ymax");
                }
            }
        }
        public PIDController(DiagramPIDControllerViewModel parent) : base(parent)
        {
        }

        public override void ToBytecode(Bytecode bytecode, IList<FunctionArgument> functionArguments)
        {
            base.ToBytecode(bytecode, functionArguments);
            // i runs from 0 through 7, which covers eight arguments. A functionArguments with
            // fewer entries throws when it is indexed.
            for (int i = 0; i <= 7; ++i)
            {
                bytecode.Add(functionArguments[i]);
            }
            // This requires DiagramEntity to be a DiagramFunctionalElementViewModel. The type read
            // is that of output connector 0.
            bytecode.Add(((DiagramFunctionalElementViewModel)DiagramEntity).GetConnectorDataType(
                ViewModels.ConnectorViewModel.ConnectorType.Output, 0)); // Тип данных на выходе
            // The f suffix makes each literal a float, rather than the int that Add(0) passes
            // elsewhere.
            bytecode.Add(0f); // Заполнение нулями
            bytecode.Add(0f);
            bytecode.Add(0f);
        }
    }
}
