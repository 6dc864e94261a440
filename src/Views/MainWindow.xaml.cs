/*
 * Builds the window, makes a new view model its data context, and turns each button click into one
 * call on that view model or one of its models. At startup it prepares the script model with
 * ScriptBrowser and scans the serial ports once. Closing the window disposes the timer model and
 * then the view model. The file handlers store a chosen path, load the auto-reply rules or export
 * their template, and show any exception's message in DepictInfo.
 */
using System;
using System.Windows;
using Microsoft.Win32;
using IXTANEX.Models;
using IXTANEX.ViewModels;

namespace IXTANEX.Views
{
    public partial class MainWindow : Window
    {
        private readonly MainWindowViewModel viewModel;

        public MainWindow()
        {
            InitializeComponent();
            viewModel = new MainWindowViewModel(this);
            DataContext = viewModel;
            // ScriptBrowser is assigned by InitializeComponent, so this call has to come after it;
            // called earlier, it would pass null.
            viewModel.JSScriptModel.JSScriptModelContext(ScriptBrowser, viewModel);
            // Fills the port list at startup, so the port box has names before the search button
            // is pressed.
            viewModel.searchProtName();
            Closed += (sender, e) =>
            {
                viewModel.TimerModel.Dispose();
                viewModel.Dispose();
            };
        }

        /// <summary>
        /// The handlers from here to ExecuteScript_Click ignore sender and e and make one call
        /// each, on the view model or on one of its models.
        /// </summary>
        private void SearchPort_Click(object sender, RoutedEventArgs e) => viewModel.searchProtName();
        private void OpenSP_Click(object sender, RoutedEventArgs e) => viewModel.OpenSP();
        private void ASCII_Click(object sender, RoutedEventArgs e) => viewModel.ASCIIEnable();
        private void UTF8_Click(object sender, RoutedEventArgs e) => viewModel.UTF8Enable();
        private void UTF16_Click(object sender, RoutedEventArgs e) => viewModel.UTF16Enable();
        private void UTF32_Click(object sender, RoutedEventArgs e) => viewModel.UTF32Enable();
        private void Rts_Click(object sender, RoutedEventArgs e) => viewModel.RtsEnable();
        private void Dtr_Click(object sender, RoutedEventArgs e) => viewModel.DtrEnable();
        private void None_Click(object sender, RoutedEventArgs e) => viewModel.NoneEnable();
        private void RequestToSend_Click(object sender, RoutedEventArgs e) => viewModel.RequestToSendEnable();
        private void XOnXOff_Click(object sender, RoutedEventArgs e) => viewModel.XOnXOffEnable();
        private void RequestToSendXOnXOff_Click(object sender, RoutedEventArgs e) => viewModel.RequestToSendXOnXOffEnable();
        private void Nones_Click(object sender, RoutedEventArgs e) => viewModel.NonesEnable();
        private void Cr_Click(object sender, RoutedEventArgs e) => viewModel.CrEnable();
        private void Lf_Click(object sender, RoutedEventArgs e) => viewModel.LfEnable();
        private void CrLf_Click(object sender, RoutedEventArgs e) => viewModel.CrLfEnable();
        private void Reduced_Click(object sender, RoutedEventArgs e) => viewModel.Reduced_Enable();
        private void EnableRecv_Click(object sender, RoutedEventArgs e) => viewModel.Enable_Recv();
        private void SaveRecvPath_Click(object sender, RoutedEventArgs e) => viewModel.SaveRecvPath();
        private void ClearRecv_Click(object sender, RoutedEventArgs e) => viewModel.ClarReceData();
        private void Send_Click(object sender, RoutedEventArgs e) => viewModel.Send();
        private void ClearSendData_Click(object sender, RoutedEventArgs e) => viewModel.ClearSendData();
        private void ClearCount_Click(object sender, RoutedEventArgs e) => viewModel.ClearCount();
        private void MutiSend_Click(object sender, RoutedEventArgs e) => viewModel.MutiSendModel.MutiSend();
        private void LoopSend_Click(object sender, RoutedEventArgs e) => viewModel.MutiSendModel.StartAndStopLoopSend();
        private void MutiDelete_Click(object sender, RoutedEventArgs e) => viewModel.MutiSendModel.MutiDelete();
        private void ExecuteScript_Click(object sender, RoutedEventArgs e) => viewModel.JSScriptModel.ExecuteScript();

        /// <summary>
        /// Sends the row whose button was clicked; the new-row placeholder gives index -1, which
        /// SendData ignores.
        /// </summary>
        private void MutiSendRow_Click(object sender, RoutedEventArgs e)
        {
            // The cast to FrameworkElement throws if sender is not one. The as gives null when the
            // row's DataContext is not a MutiSendBean.
            var bean = ((FrameworkElement)sender).DataContext as MutiSendBean;
            // IndexOf gives the position of the first entry in mutiSendBeans that equals bean, so
            // the index follows the row's current place in the list.
            viewModel.MutiSendModel.SendData(viewModel.MutiSendModel.mutiSendBeans.IndexOf(bean));
        }

        private void ChooseFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            // Shows only files ending in .json, under the label json.
            dialog.Filter = "json|*.json";
            // ShowDialog returns a nullable bool. Comparing with true treats both false and null
            // as no choice, which keeps the old path.
            if (dialog.ShowDialog() == true)
            {
                // Only the path is stored here; the file is read when LoadJsonFile_Click runs.
                viewModel.AutoResponseModel.ChooseFile = dialog.FileName;
            }
        }

        private void LoadJsonFile_Click(object sender, RoutedEventArgs e)
        {
            // Any exception from loading ends up as text in DepictInfo, so a bad file leaves the
            // window open.
            try
            {
                viewModel.AutoResponseModel.LoadJsonFile();
            }
            catch (Exception ex)
            {
                // A malformed file throws before the rules are replaced, so the old rules stay.
                viewModel.DepictInfo = ex.Message;
            }
        }

        private void ExpoertTemplate_Click(object sender, RoutedEventArgs e)
        {
            // Any exception from exporting is shown in DepictInfo instead of leaving this handler.
            try
            {
                viewModel.AutoResponseModel.ExpoertTemplate();
            }
            catch (Exception ex)
            {
                // The template is written even when no program is set to open .json files.
                viewModel.DepictInfo = ex.Message;
            }
        }
    }
}
