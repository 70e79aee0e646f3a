/*
 * Prepares working folders, starts a sound engine on the main window's handle and binds a scene
 * view model as the data context, then shows process memory in the title once a second. The
 * constructor's order matters: folders exist before their paths reach the view model, and the
 * engine is initialized before it is handed over.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Timers;

using SceneComposer.SoundCompositionsManagement;

using SoundValley.Misc;
using SoundValleyLibrary.SoundEngineWrapper;

using Helpers;

namespace SceneComposer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly SoundEngineWrapperBase soundEngine; 

        public MainWindow()
        {
            InitializeComponent();
            WorkingFoldersManager.CheckAndCreateFolders();
            soundEngine = SoundValleyLibrary.BassSoundEngineWrapper.GetInstance();
            Debug.Assert(soundEngine != null, "soundEngine != null");
            soundEngine.InitializeDevice(-1, new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle);
            DataContext = new SingleSceneViewModel(soundEngine, WorkingFoldersManager.ApplicationSoundsPath,
                WorkingFoldersManager.ApplicationScenesPath) {DisplayName = "Scene Composer"};
            System.Timers.Timer timer = new System.Timers.Timer(1000);
            timer.Elapsed += MemoryUsageTimerOnElapsed;
            timer.Start();
        }

        private void MemoryUsageTimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            using var process = Process.GetCurrentProcess();
            // Bytes become kilobytes by integer division, so 52,428,800 bytes gives 51,200, shown
            // as "51,200" by the #,# format.
            long workingSetKilobytes = process.WorkingSet64 / 1024;
            long privateKilobytes = process.PrivateMemorySize64 / 1024;
            // Elapsed fires on a thread-pool thread, so the Title change goes through the
            // Dispatcher to the UI thread.
            Dispatcher.BeginInvoke((Action) (() =>
                                                 {
                                                     this.Title = String.Format("WS: {0:#,#}; PM: {1:#,#}", workingSetKilobytes, privateKilobytes);
                                                 }));
        }
    }
}
