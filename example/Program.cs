/*
 * Starts a WPF application with one window that hosts the project editor page. The project is
 * loaded by deserializing the file named by the first argument, or "project.xml", or is built new
 * with two binary and two analog input signals when that file does not exist. The editor's save
 * callback writes the prepared project back to the same file. Its command callback stops the
 * device stub or runs the project's bytecode. Closing the window with unsaved changes asks whether
 * to save, and the project is opened in the editor before the window is shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;
using Tumbleweed.Controls;
using Tumbleweed.Dialogs;
using Tumbleweed.Models;
using Tumbleweed.Stubs;

namespace Tumbleweed.Example
{
    /// <summary>
    /// The simplest host of the editor: one window with the ProjectEditorPage. The project is read from
    /// the file named on the command line (project.xml by default) and saved back to it.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// WPF needs the UI thread to be a single-threaded apartment, so Main must carry this
        /// attribute.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            var app = new Application();
            // Only the first argument is used, and a relative name resolves against the current
            // directory.
            var fileName = args.Length > 0 ? args[0] : "project.xml";
            // One serializer does both the load and the save, so the file always holds a
            // serialized Project.
            var serializer = new XmlSerializer(typeof(Project));

            Project project;
            if (File.Exists(fileName))
            {
                using (var stream = File.OpenRead(fileName))
                {
                    project = (Project)serializer.Deserialize(stream);
                }
            }
            else
            {
                // The name comes from the file, so "plant.xml" gives "plant". Nothing is written
                // to disk until the first save.
                project = new Project
                {
                    ProjectName = Path.GetFileNameWithoutExtension(fileName),
                    DeviceName = "АЛТЕЙ-ПЛК-1.0",
                    DeviceBinaryInputSignals = new List<Project.DeviceBinaryInputSignal>
                    {
                        new Project.DeviceBinaryInputSignal { ID = 1, Number = 1, Name = "Входы@Пуск" },
                        new Project.DeviceBinaryInputSignal { ID = 2, Number = 2, Name = "Входы@Стоп" },
                    },
                    DeviceAnalogInputSignals = new List<Project.DeviceAnalogInputSignal>
                    {
                        new Project.DeviceAnalogInputSignal { ID = 101, Number = 1, Name = "Измерения@Ток" },
                        new Project.DeviceAnalogInputSignal { ID = 102, Number = 2, Name = "Измерения@Напряжение" },
                    },
                };
            }

            var page = new ProjectEditorPage();
            var window = new Window
            {
                Title = "Tumbleweed — " + fileName,
                Content = new Frame { Content = page, NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden },
            };
            var device = new DeviceStub(page.Editor);

            page.Editor.SaveProject = preparedProject =>
            {
                // File.Create overwrites an existing file, and an exception thrown while
                // serializing reaches the editor instead of returning false.
                using (var stream = File.Create(fileName))
                {
                    serializer.Serialize(stream, preparedProject);
                }
                return true;
            };
            // The stub runs the last saved program; without one there is nothing to run.
            page.Editor.ExecuteCommand = command =>
            {
                if (command == AlgorithmEditor.Command.Stop)
                {
                    device.Stop();
                    return true;
                }
                // Every command other than Stop runs the bytecode.
                if (project.Bytecode == null)
                {
                    return false;
                }
                device.Run(project.Bytecode);
                return true;
            };
            window.Closing += (sender, e) =>
            {
                if (page.Editor.HasUnsavedChanges)
                {
                    var result = MessageExitDialog.ShowMessage("В проекте есть несохранённые изменения. Сохранить их перед выходом?");
                    if (result == MessageExitDialog.Result.Save)
                    {
                        // After the routed Save runs, HasUnsavedChanges is read again below to
                        // tell whether the save took effect.
                        ApplicationCommands.Save.Execute(null, page);
                    }
                    // "Continue", like a save that did not happen, keeps the window open.
                    e.Cancel = result == MessageExitDialog.Result.ContinueEditing ||
                        (result == MessageExitDialog.Result.Save && page.Editor.HasUnsavedChanges);
                }
            };

            try
            {
                // If opening fails, Main returns before app.Run, so the window is never shown.
                page.Editor.OpenProject(project);
            }
            catch (AlgorithmEditor.Exception ex)
            {
                // Damaged diagram data (CRC mismatch, invalid structure): the editor's message says why.
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Shows the window and blocks until the application shuts down.
            app.Run(window);
        }
    }
}
