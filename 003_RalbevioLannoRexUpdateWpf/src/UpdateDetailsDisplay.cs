namespace Ralbevio.LannoRex.Update.Wpf {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.ComponentModel;

    /// <summary>
    /// Update display with a details action button and close button.
    /// </summary>
    [TemplatePart(Name = "PART_CloseButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_DetailsActionButton", Type = typeof(Button))]
    [Description("Update Display")]
    public class UpdateDetailsDisplay : UpdateDisplay {
        /// <summary>
        /// Dependency property which indicates whether the close button should be visible.
        /// </summary>
        public static readonly DependencyProperty ShowCloseButtonProperty;
        /// <summary>
        /// Dependency property used to set the color of the details view elements.
        /// </summary>
        public static readonly DependencyProperty SecondaryForegroundProperty;
        /// <summary>
        /// Routed event raised when the user requests this view be closed.
        /// </summary>
        public static RoutedEvent CloseRequestedEvent;

        static UpdateDetailsDisplay() {
            ShowCloseButtonProperty = DependencyProperty.Register("ShowCloseButton", typeof(bool), typeof(UpdateDetailsDisplay), new UIPropertyMetadata(false));
            // The default brush is a system brush shared by every instance until a value is set
            // locally or by style.
            SecondaryForegroundProperty = DependencyProperty.Register("SecondaryForeground", typeof(Brush), typeof(UpdateDetailsDisplay), new UIPropertyMetadata(SystemColors.MenuHighlightBrush));
            CloseRequestedEvent = EventManager.RegisterRoutedEvent("CloseRequested", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UpdateDetailsDisplay));
            // Points the default style lookup at this type, so the control is drawn from the
            // theme's style keyed by UpdateDetailsDisplay rather than the base class style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UpdateDetailsDisplay), new FrameworkPropertyMetadata(typeof(UpdateDetailsDisplay)));
            // UpdateReadyEvent is declared outside this file; registering it here under this type
            // makes this class its owner, and each name may be registered only once per owner type
            // or the call throws.
            UpdateReadyEvent = EventManager.RegisterRoutedEvent("UpdateReady", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UpdateDetailsDisplay));
        }

        /// <summary>
        /// Event indicating that the user has requested the view be closed.
        /// </summary>
        public event RoutedEventHandler CloseRequested {
            add { AddHandler(CloseRequestedEvent, value); }
            remove { RemoveHandler(CloseRequestedEvent, value); }
        }

        /// <summary>
        /// Template parts are optional: a template without either named button still applies, and
        /// that action is simply unavailable.
        /// </summary>
        public override void OnApplyTemplate() {
            // Detail action button
            mDetailsActionButton = Template.FindName("PART_DetailsActionButton", this) as Button;
            if(mDetailsActionButton != null) {
                // Runs again whenever a new template is applied; each application looks the parts
                // up afresh in the new template.
                mDetailsActionButton.Click += new RoutedEventHandler(DetailsActionButton_Click);
            }
            // Close button
            mCloseButton = Template.FindName("PART_CloseButton", this) as Button;
            if(mCloseButton != null) {
                mCloseButton.Click += new RoutedEventHandler(mCloseButton_Click);
            }
        }

        /// <summary>
        /// Indicates whether the close button should be visible. 
        /// </summary>
        public bool ShowCloseButton {
            get { return (bool)GetValue(ShowCloseButtonProperty); }
            set { SetValue(ShowCloseButtonProperty, value); }
        }

        /// <summary>
        /// Brush to be used for secondary text elements in the view.
        /// </summary>
        public Brush SecondaryForeground {
            get { return (Brush)GetValue(SecondaryForegroundProperty); }
            set { SetValue(SecondaryForegroundProperty, value); }
        }

        /// <summary>
        /// Raises the CloseRequested event.
        /// </summary>
        protected virtual void OnCloseRequested() {
            // The event bubbles from this control, so any ancestor can handle it and close the
            // view; the control does not close itself.
            var args = new RoutedEventArgs();
            args.RoutedEvent = CloseRequestedEvent;
            RaiseEvent(args);
        }

        /// <summary>
        /// The button's own Click is not raised to the host as-is; it is turned into
        /// CloseRequested.
        /// </summary>
        private void mCloseButton_Click(object sender, RoutedEventArgs e) {
            OnCloseRequested();
        }
    }
}
