/*
 * Shows the log records of one chosen day in a list. The user can pick the day, open a record in a
 * detail page, delete that day's log, or mail it as an attachment. The page is its own binding
 * context. Changing CurrentDate reloads Logs from AWLogger, and the Logs setter raises
 * PropertyChanged so the list rebinds. Context menu entries live in an observable collection that
 * is handed to the title view whenever it changes, and AllowSendLog adds or removes the Send entry
 * in that collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel;
using LansaNo.Xamarin.Essentials.Logging;
using LansaNo.Xamarin.Essentials.Models;
using Xamarin.Essentials;
using LansaNo.Xamarin.Essentials.Mailing;
using LansaNo.Xamarin.Essentials.Controls;
using System.Collections.Specialized;

namespace LansaNo.Xamarin.Essentials.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogPage : ContentPage, INotifyPropertyChanged
    {
        #region "Propeties"
        public ObservableCollection<ContextMenuEntry> ContextMenu { get { return _ContextMenu; } }
        private ObservableCollection<ContextMenuEntry> _ContextMenu = new ObservableCollection<ContextMenuEntry>();


        public ContextMenuEntry SendContextEntry;
        public Command RefreshCommand
        {
            // Each read builds a new Command around Refresh, so nothing is cached.
            get { return new Command(Refresh); }
        }
        public Command SendLogCommand
        {
            get { return new Command(SendLogAsMail); }
        }
        public ObservableCollection<AWLogRecord> Logs
        {
            get { return _Logs; }
            // Refresh replaces the whole collection instead of editing its items, so this
            // notification is what makes the list show the new records.
            set { _Logs = value; NotifyPropertyChanged(); }
        }
        private ObservableCollection<AWLogRecord> _Logs = new ObservableCollection<AWLogRecord>();
        public DateTime CurrentDate
        {
            get { return _CurrentDate; }
            // Refresh runs before this notification, so anything bound to CurrentDate finds Logs
            // already loaded for the new date.
            set { _CurrentDate = value; Refresh(); NotifyPropertyChanged(); }
        }
        private DateTime _CurrentDate = DateTime.Now;
        #endregion

        #region "Bindable Properties"	    
        public static readonly BindableProperty AllowSendLogProperty =
            BindableProperty.Create("AllowSendLog", typeof(bool), typeof(LogPage), true, BindingMode.TwoWay, null, (x, oldValue, newValue) =>
            {
                LogPage page = (LogPage)x;

                // Re-enabling puts Send back at the top of the menu. The Contains check stops it
                // from appearing twice.
                if ((bool)newValue)
                {
                    if (!page.ContextMenu.Contains(page.SendContextEntry))
                        page.ContextMenu.Insert(0, page.SendContextEntry);
                }                
                else                
                    page.ContextMenu.Remove(page.SendContextEntry);                                
            });


        public bool AllowSendLog
        {
            get { return (bool)GetValue(AllowSendLogProperty); }
            set { SetValue(AllowSendLogProperty, value); }
        }


        public static readonly BindableProperty BackButtonCommandProperty =
           BindableProperty.Create("BackButtonCommand", typeof(Command), typeof(LogPage), null, BindingMode.OneWay, null, (x, oldValue, newValue) =>
           {
               LogPage page = x as LogPage;

               Command command = (Command)newValue;
               // The command is forwarded to the title view each time it changes, so the title
               // view's back button runs whatever command was last bound here.
               page.AWTitleVIew.BackButtonCommand = command;
           });

        public Command BackButtonCommand
        {
            get { return (Command)GetValue(BackButtonCommandProperty); }
            set { SetValue(BackButtonCommandProperty, value); }
        }



        #endregion

        public LogPage()
        {
            InitializeComponent();
            this.BindingContext = this;

            // Limits the picker to the retention window. For example, if DeleteLogAfterXDays is 7,
            // the earliest selectable date is seven days before now.
            this.CurrentDatePicker.MinimumDate = DateTime.Now.AddDays(AWLogger.DeleteLogAfterXDays*-1);
            this.CurrentDatePicker.MaximumDate = DateTime.Now;

            SendContextEntry = new ContextMenuEntry()
            {
                Title = "Send",
                Icon = new AWIconSource() { Icon = IconKind.Mail, Color = Color.Black },                
                Command = SendLogCommand

            };
            // The handler is subscribed before the entries are added, so the title view already
            // receives the menu on the first Add.
            ContextMenu.CollectionChanged += ContextMenu_CollectionChanged; ;
            ContextMenu.Add(SendContextEntry);
            ContextMenu.Add(new ContextMenuEntry()
            {
                Icon = new AWIconSource() { Icon = IconKind.TrashEmpty, Color = Color.Black },
                Title = "Delete Log",
                Command = new Command(DeleteLog)
            });

            this.MainListeView.ItemTapped += (sender, e) =>
            {
                // ItemIndex is used as an index into Logs, which assumes the list shows Logs in
                // the same order.
                DetailLogPage p = new DetailLogPage(this.Logs[e.ItemIndex]);
                Navigation.PushAsync(p);
            };
            Refresh();
        }

        #region "ContextMenu Functions"
        private void ContextMenu_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Assigning null first makes the title view see a changed value, even though the same
            // collection instance is assigned again.
            AWTitleVIew.ContextMenu = null;
            AWTitleVIew.ContextMenu = ContextMenu;
        }
        #endregion
        #region "Commands Functions"
        public async void DeleteLog()
        {
            // A cancelled dialog returns false, so only a confirmed delete reaches AWLogger.
            if (!await this.DisplayAlert("Delete Log", "Are you sure you want to clear the log?", "Sure!", "Cancle"))            
                return;

            AWLogger.DeleteLog(CurrentDate);
            Refresh();
        }


        public void Refresh()
        {
            Logs = new ObservableCollection<AWLogRecord>(AWLogger.GetLog(CurrentDate));
            // Stops the pull-to-refresh spinner once the records are reloaded.
            MainListeView.IsRefreshing = false;
        }
        #endregion

        #region "INotifyPropertyChanged"
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        /// <summary>
        /// A null property name tells listeners that every property may have changed.
        /// </summary>
        public void RaiseAllProperties() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        #endregion

        public async void SendLogAsMail()
        {
            AWMail m = new AWMail();
            m.Title = $"{AppInfo.Name}: Log from {CurrentDate.ToString("dd.MM.yyyy")}";
            m.PreviewText = $"{AppInfo.Name}: Log from {CurrentDate.ToString("dd.MM.yyyy")}";
            m.BodyText1 = $"attached you will receive a log from {CurrentDate.ToString("dd.MM.yyyy")}";

            string newMail = await this.DisplayPromptAsync("Send Mail", "Please add recipients", "OK", "Cancle", "Mail", 200, Keyboard.Email, "");
            List<string> recipients = new List<string>();

            // The prompt returns null on Cancel, so no mail is built or sent.
            if (newMail == null)
                return;

            newMail = newMail.Replace(",", ";").Replace(" ", "");
            foreach (string item in newMail.Split(';'))
                recipients.Add(item);

            // Pressing OK with no text leaves an empty string, which ends the method here.
            if (string.IsNullOrEmpty(newMail))
                return;

            // The log for CurrentDate is read again at send time, written out by ConvertToLog, and
            // the returned file name is attached.
            string fileName = AWLogger.ConvertToLog(AWLogger.GetLog(CurrentDate));
            m.Attachments.Add(fileName);
            m.Send(recipients);
        }
    }

}
