/*
 * Connects a project editor page with its project view model: it opens a project into the view
 * model, prepares it for saving, pushes algorithm state into it, and tracks unsaved changes,
 * operation mode and the selected diagram with PropertyChanged notifications. Each Async method
 * queues its synchronous twin on the page's dispatcher and returns the resulting task. The page
 * and the view model are supplied once through the constructor. Errors surface as nested exception
 * types that all derive from a nested abstract Exception class.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Tumbleweed.Controls;
using Tumbleweed.Models;
using Tumbleweed.ViewModels;

namespace Tumbleweed.Models
{
    public sealed class AlgorithmEditor : System.ComponentModel.INotifyPropertyChanged
    {
        public enum Command
        {
            Run,
            Stop
        }

        #region Exceptions

        /// <summary>
        /// This nested base hides System.Exception by name inside AlgorithmEditor, so an
        /// unqualified Exception in this class, including the catch in PrepareProjectForSaving,
        /// means this type; catching it covers every error type declared below.
        /// </summary>
        [Serializable]
        public abstract class Exception : System.Exception
        {
            protected Exception(string text)
                : base(text)
            {
            }
        }

        [Serializable]
        public class UnsupportedVersionOfDiagramStructure : Exception
        {
            public UnsupportedVersionOfDiagramStructure()
                : base("Неподдерживаемая версия структуры схемы")
            {
            }
        }

        [Serializable]
        public class InvalidDiagramStructure : Exception
        {
            public InvalidDiagramStructure()
                : base("Неправильная структура схемы")
            {
            }
        }

        [Serializable]
        public class CRCMismatchForDiagramHeading : Exception
        {
            public CRCMismatchForDiagramHeading()
                : base("Несовпадение CRC в заголовке схемы")
            {
            }
        }

        [Serializable]
        public class CRCMismatchForDiagramData : Exception
        {
            public CRCMismatchForDiagramData()
                : base("Несовпадение CRC в поле данных схемы")
            {
            }
        }

        [Serializable]
        public class UnsupportedVersionOfBytecodeStructure : Exception
        {
            public UnsupportedVersionOfBytecodeStructure()
                : base("Неподдерживаемая версия структуры байт-кода")
            {
            }
        }

        [Serializable]
        public class InvalidBytecodeStructure : Exception
        {
            public InvalidBytecodeStructure()
                : base("Неправильная структура байт-кода")
            {
            }
        }

        [Serializable]
        public class CRCMismatchForBytecodeHeading : Exception
        {
            public CRCMismatchForBytecodeHeading()
                : base("Несовпадение CRC в заголовке схемы")
            {
            }
        }

        [Serializable]
        public class CRCMismatchForBytecodeData : Exception
        {
            public CRCMismatchForBytecodeData()
                : base("Несовпадение CRC в поле данных схемы")
            {
            }
        }

        [Serializable]
        public class ErrorInUTF8Encoding : Exception
        {
            public ErrorInUTF8Encoding()
                : base("Ошибка в кодировке UTF8")
            {
            }
        }

        /// <summary>
        /// Carries the message of the error that preparation raised, as rethrown by
        /// PrepareProjectForSaving.
        /// </summary>
        [Serializable]
        public class CompilerError : Exception
        {
            public CompilerError(String message): base(message)
            {
            }
        }

        #endregion

        /// <summary>
        /// Synchronous and asynchronous pairs for running or stopping the algorithm and for saving
        /// a project; the async forms take a cancellation token and deliver their bool through a
        /// Task.
        /// </summary>
        public delegate Task<bool> ExecuteCommandAsyncCallback(Command command, CancellationToken cancellationToken);
        public delegate Task<bool> SaveProjectAsyncCallback(Project project, CancellationToken cancellationToken);

        public delegate bool ExecuteCommandCallback(Command command);
        public delegate bool SaveProjectCallback(Project project);
        
        public delegate Task<AlgorithmState> GetAlgorithmStateAsyncCallback(CancellationToken cancellationToken);

        /// <summary>
        /// These are plain public fields, so assigning one replaces any earlier delegate, and each
        /// stays null until set.
        /// </summary>
        public SaveProjectCallback SaveProject;
        public ExecuteCommandCallback ExecuteCommand;

        public SaveProjectAsyncCallback SaveProjectAsync;
        public ExecuteCommandAsyncCallback ExecuteCommandAsync;
        
        private bool hasUnsavedChanges;
        public bool HasUnsavedChanges
        {
            get { return hasUnsavedChanges; }
            set
            {
                // Only a real change notifies; a change to false also clears the view model's
                // flag, while setting true leaves the view model untouched, so assigning false
                // when already false does not reset the view model.
                if (hasUnsavedChanges != value)
                {
                    if (value == false)
                    {
                        projectViewModel.HasUnsavedChanges = false;
                    }
                    
                    hasUnsavedChanges = value;

                    NotifyPropertyChanged(nameof(HasUnsavedChanges));
                }
            }
        }

        private TypeOfOperationMode operationMode;
        public TypeOfOperationMode OperationMode
        {
            get { return operationMode; }
            set
            {
                if (operationMode != value)
                {
                    operationMode = value;
                    
                    NotifyPropertyChanged(nameof(OperationMode));
                }
            }
        }

        /// <summary>
        /// The page also raises the notification when the user selects another tab.
        /// </summary>
        public int SelectedDiagramIndex
        {
            // Reads and writes pass straight through to the page's device editor selection, so the
            // value lives there rather than in this class.
            get => projectEditor.DeviceEditor.SelectedIndex;
            set
            {
                // Skipping equal values keeps a write of the current index from raising a
                // redundant notification.
                if (projectEditor.DeviceEditor.SelectedIndex != value)
                {
                    projectEditor.DeviceEditor.SelectedIndex = value;
                        
                    NotifyPropertyChanged(nameof(SelectedDiagramIndex));
                }
            }
        }
        
        /// <summary>
        /// Stores the page and view model; no project is loaded until OpenProject runs.
        /// </summary>
        internal AlgorithmEditor(ProjectEditorPage projectEditor, ProjectViewModel projectVM)
        {
            projectViewModel = projectVM;
            this.projectEditor = projectEditor;
        }

        public void OpenProject(Project project)
        {
            // Initialize receives this editor as well as the project, so the view model can reach
            // back to it; afterwards the first diagram tab is selected and the unsaved flag is
            // cleared, since freshly loaded content has nothing to save.
            projectViewModel.Initialize(project, this);
            projectEditor.DeviceEditor.SelectedIndex = 0;
            HasUnsavedChanges = false;
        }
        
        /// <summary>
        /// Runs on the page's dispatcher, since it builds the page's view models. The token only
        /// prevents a task that has not started yet. It cannot stop an open already in progress.
        /// </summary>
        public Task OpenProjectAsync(Project project, CancellationToken cancellationToken)
        {
            return projectEditor.Dispatcher.InvokeAsync(() => OpenProject(project), DispatcherPriority.Normal, cancellationToken).Task;
        }

        public Project PrepareProjectForSaving(bool ignoreCompileErrors=false)
        {
            Project project;
            
            try
            {
                // The flag is cleared only after preparation succeeds, so a failed save leaves
                // HasUnsavedChanges as it was; ignoreCompileErrors is passed through unchanged.
                project = projectViewModel.PrepareProjectForSaving(ignoreCompileErrors);
                HasUnsavedChanges = false;
            }
            catch (Exception ex)
            {
                // Because Exception here means the nested type, only AlgorithmEditor errors are
                // rewrapped as CompilerError with the same message; any other exception propagates
                // as is.
                throw new CompilerError(ex.Message);
            }

            return project;
        }

        public Task<Project> PrepareProjectForSavingAsync(CancellationToken cancellationToken, bool ignoreCompileErrors = false)
        {
            // Same dispatcher pattern as OpenProjectAsync; an exception thrown by the preparation,
            // such as CompilerError, faults the returned task.
            return projectEditor.Dispatcher.InvokeAsync(() => PrepareProjectForSaving(ignoreCompileErrors), DispatcherPriority.Normal, cancellationToken).Task;
        }

        public Task UpdateAlgorithmStateAsync(AlgorithmState state, CancellationToken cancellationToken)
        {
            // Lets callers on other threads push state; the token only cancels the call if it has
            // not started yet.
            return projectEditor.Dispatcher.InvokeAsync(() => UpdateAlgorithmState(state), DispatcherPriority.Normal, cancellationToken).Task;
        }
        
        public void UpdateAlgorithmState(AlgorithmState state)
        {
            // Passes the state straight to the view model on the calling thread, with no
            // marshalling.
            projectViewModel.UpdateAlgorithmState(state);
        }
        
        #region PropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler         PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling member's name when none is given, and the
        /// null-conditional invoke does nothing when there are no subscribers.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        #endregion

        ProjectViewModel projectViewModel;
        readonly ProjectEditorPage projectEditor;
    }
}
