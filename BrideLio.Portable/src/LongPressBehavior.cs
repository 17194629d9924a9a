/*
 * Times each press of a button. Pressed stores the moment and Released measures the time since
 * then. That choice picks one of two bindable commands, and both get the same CommandParameter.
 * OnAttachedTo wires the handlers and OnDetachingFrom removes them, so a detached button no longer
 * fires them.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    /// <summary>
    /// Runs Command when the button is held half a second or more, and CommandSimple on a shorter press.
    /// </summary>
    public class LongPressBehavior : Behavior<Button>
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(LongPressBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(LongPressBehavior));
        public static readonly BindableProperty CommandSimpleProperty = BindableProperty.Create(nameof(CommandSimple), typeof(ICommand), typeof(LongPressBehavior));

        /// <summary>
        /// Pressed sets this and Released reads it. One instance holds a single value, even when it
        /// is attached to more than one button.
        /// </summary>
        private DateTime presionado;

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public ICommand CommandSimple { get => (ICommand)GetValue(CommandSimpleProperty); set => SetValue(CommandSimpleProperty, value); }

        protected override void OnAttachedTo(Button bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.Pressed += OnPressed;
            bindable.Released += OnReleased;
        }

        protected override void OnDetachingFrom(Button bindable)
        {
            bindable.Pressed -= OnPressed;
            bindable.Released -= OnReleased;
            base.OnDetachingFrom(bindable);
        }

        void OnPressed(object sender, EventArgs e)
        {
            presionado = DateTime.Now;
        }

        void OnReleased(object sender, EventArgs e)
        {
            // Exactly 500 ms counts as long because the test is >=. A 300 ms press picks
            // CommandSimple. If Released comes without a Pressed, presionado is still
            // DateTime.MinValue, so the gap is huge and Command runs.
            ICommand comando = DateTime.Now - presionado >= TimeSpan.FromMilliseconds(500) ? Command : CommandSimple;
            // A command that is not set, or whose CanExecute returns false, is skipped without
            // notice.
            if (comando != null && comando.CanExecute(CommandParameter))
                comando.Execute(CommandParameter);
        }
    }
}
