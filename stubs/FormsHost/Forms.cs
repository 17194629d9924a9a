// Stand-in for the Xamarin.Forms Android platform (Forms.Init/LoadApplication): shows pages, answers dialogs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsHost
{
    /// <summary>One dialog a page showed: Kind is "Alert", "ActionSheet" or "Prompt"; Answer is the button pressed or the text typed (null: dismissed).</summary>
    public class Dialog
    {
        public string Kind { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public string[] Buttons { get; set; }
        public string Answer { get; set; }
    }

    public static class Forms
    {
        static readonly object subscriber = new object();
        static bool initialized;
        static readonly ConditionalWeakTable<Element, object> attached = new ConditionalWeakTable<Element, object>();

        /// <summary>Every dialog shown, in order.</summary>
        public static List<Dialog> Dialogs { get; } = new List<Dialog>();

        /// <summary>The next answers: a button's text, or the text to type into a prompt; null dismisses.
        /// When empty, alerts are accepted, action sheets get their first button and prompts their initial value.</summary>
        public static ConcurrentQueue<string> Answers { get; } = new ConcurrentQueue<string>();

        /// <summary>The addresses Device.OpenUri was asked to open.</summary>
        public static List<Uri> OpenedUris { get; } = new List<Uri>();

        /// <summary>True once the app asked to quit.</summary>
        public static bool QuitRequested { get; internal set; }

        internal static ConcurrentQueue<Action> Pending { get; } = new ConcurrentQueue<Action>();

        // The main-thread actions running on this thread, and the answers to the dialogs they raised.
        [ThreadStatic] static int actions;
        [ThreadStatic] static Queue<Action> answers;

        // Runs an action given to Device.BeginInvokeOnMainThread. As on a device, where the user taps after the
        // screen that the action shows, a dialog it raises is answered only once the action has returned.
        internal static void RunOnMainThread(Action action)
        {
            actions++;
            try
            {
                action();
            }
            finally
            {
                if (--actions == 0)
                    while (answers?.Count > 0)
                        answers.Dequeue()();
            }
        }

        static void Reply(Action answer)
        {
            if (actions == 0)
                answer();
            else
                (answers ??= new Queue<Action>()).Enqueue(answer);
        }

        /// <summary>The device's back button: the page on top handles it (a modal page closes itself), else the app quits.</summary>
        public static void BackButton()
        {
            if (!Top(Application.Current).SendBackButtonPressed())
                QuitRequested = true;
        }

        public static void Init()
        {
            if (initialized)
                return;
            initialized = true;
            // As on Android's UI thread: Xamarin.Forms' modal back handling schedules on the current context.
            if (SynchronizationContext.Current == null)
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, a) =>
            {
                var buttons = new[] { a.Accept, a.Cancel }.Where(b => b != null).ToArray();
                var answer = Answer("Alert", a.Title, a.Message, buttons, buttons.FirstOrDefault());
                Reply(() => a.SetResult(a.Accept != null && answer == a.Accept));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, a) =>
            {
                var buttons = (a.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { a.Destruction, a.Cancel }).Where(b => b != null).ToArray();
                var answer = Answer("ActionSheet", a.Title, null, buttons, buttons.FirstOrDefault());
                Reply(() => a.SetResult(answer));
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (page, a) =>
            {
                var buttons = new[] { a.Accept, a.Cancel }.Where(b => b != null).ToArray();
                var answer = Answer("Prompt", a.Title, a.Message, buttons, a.InitialValue ?? "");
                Reply(() => a.SetResult(answer));
            });
        }

        static string Answer(string kind, string title, string message, string[] buttons, string byDefault)
        {
            var dialog = new Dialog { Kind = kind, Title = title, Message = message, Buttons = buttons };
            dialog.Answer = Answers.TryDequeue(out var queued) ? queued : byDefault;
            lock (Dialogs)
                Dialogs.Add(dialog);
            Console.WriteLine($"[{kind}] {title}: {message} [{string.Join(" | ", buttons)}] -> {dialog.Answer ?? "(dismissed)"}");
            return dialog.Answer;
        }

        // Called while an Application is being constructed (it asks the platform for its system resources then):
        // from here on, every page it shows is platform-enabled and told when it appears and disappears.
        internal static void Attach(Application app)
        {
            if (!FirstTime(app))
                return;
            app.DescendantAdded += (s, e) =>
            {
                if (e.Element is Page page)
                    page.IsPlatformEnabled = true;
            };
            app.PropertyChanging += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    app.MainPage?.SendDisappearing();
            };
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage) && app.MainPage != null)
                {
                    Show(app.MainPage);
                    while (Pending.TryDequeue(out var action))
                        RunOnMainThread(action);
                }
            };
            app.ModalPushing += (s, e) => Top(app)?.SendDisappearing();
            app.ModalPushed += (s, e) => Show(e.Modal);
            app.ModalPopping += (s, e) => e.Modal.SendDisappearing();
            app.ModalPopped += (s, e) => Top(app)?.SendAppearing();
        }

        static bool FirstTime(Element element)
        {
            if (attached.TryGetValue(element, out _))
                return false;
            attached.Add(element, null);
            return true;
        }

        static Page Top(Application app)
        {
            return app.MainPage?.Navigation.ModalStack.LastOrDefault() ?? app.MainPage;
        }

        static void Show(Page page)
        {
            Enable(page);
            page.SendAppearing();
        }

        static void Enable(Element element)
        {
            if (element is Page page)
                page.IsPlatformEnabled = true;
            if (element is NavigationPage nav && FirstTime(nav))
            {
                nav.Pushed += (s, e) =>
                {
                    nav.Navigation.NavigationStack.Reverse().Skip(1).FirstOrDefault()?.SendDisappearing();
                    Show(e.Page);
                };
                nav.Popped += (s, e) =>
                {
                    e.Page.SendDisappearing();
                    nav.CurrentPage?.SendAppearing();
                };
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                if (child is Page)
                    Enable(child);
        }
    }
}
