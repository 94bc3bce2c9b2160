/*
 * Wraps an update controller and its UI-state core in a templated WPF control. Configuration set
 * on the control's dependency properties is pushed into the controller, and the core's
 * PropertyChanged notifications are mirrored back into those properties on the UI thread, so XAML
 * bindings and the controller stay in step. State changes drive an UpdateReady routed event, a
 * rebuilt tooltip, download progress figures, an optional periodic recheck timer and an optional
 * inactivity timer that raises AutoHide. Template parts, the context menu and the IUpdateControl
 * members all route clicks through the same BeginCheck, CancelOperation, ApplyUpdate and
 * ShowDetailsForm operations. BeginInit and EndInit bracket XAML loading, and the automatic first
 * check is attempted only in EndInit.
 */
using Ralbevio.LannoRex.Update.Controller;
using Ralbevio.LannoRex.Update.Controller.Internal;
using Ralbevio.LannoRex.Update.Controller.Properties;
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Ralbevio.LannoRex.Update.Wpf
{
    /// <summary>
    /// A custom Control that represents a GUI for an UpdateController so it can be used in WPF.
    /// </summary>
    [TemplatePart(Name = "PART_ContextMenuOpenDetails", Type = typeof(MenuItem))]
    [TemplatePart(Name = "PART_ClickButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_ContextMenuAction", Type = typeof(MenuItem))]
    [TemplatePart(Name = "PART_DetailsActionButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_CloseButton", Type = typeof(Button))]
    [Description("Update Display")]
    public class UpdateDisplay : Control, IUpdateControl
    {
        #region Fields And Constructors

        /// <summary>
        /// Owns the controller and exposes the UI state, last error, current update and byte counts
        /// that every handler below reads; it is the single source the dependency properties are
        /// mirrored from.
        /// </summary>
        private ControllerUICore mCore;

        /// <summary>
        /// Template part that triggers the ClickAction behaviour; stays null when the template has
        /// no PART_ClickButton, and every use is guarded for that.
        /// </summary>
        private Button mClickButton;

        /// <summary>
        /// Template part that closes the details view by clearing IsDetailsOpen.
        /// </summary>
        internal Button mCloseButton;

        /// <summary>
        /// Template part whose click runs the state-dependent action in DetailsActionButton_Click.
        /// </summary>
        internal Button mDetailsActionButton;

        /// <summary>
        /// Context menu item that shares DetailsActionButton_Click with the details action button.
        /// </summary>
        private MenuItem mContextMenuActionMenuItem;

        private MenuItem mContextMenuOpenDetailsMenuItem;

        /// <summary>
        /// True between BeginInit and EndInit; while set, neither the automatic first check nor the
        /// recheck timer is started, so settings still being applied from XAML can't trigger a
        /// check.
        /// </summary>
        private bool mIsInitializing;

        /// <summary>
        /// Ensures checkAutoStart starts at most one check for the control's lifetime.
        /// </summary>
        private bool mAutoStarted;

        /// <summary>
        /// Identity token for the current recheck timer run; a new object is made on every reset,
        /// and a tick whose timer Tag no longer matches this token is ignored.
        /// </summary>
        private object mRecheckId;

        private DispatcherTimer mRecheckTimer;

        /// <summary>
        /// Identity token for the current inactivity countdown, replaced on every reset so ticks
        /// belonging to an earlier countdown are ignored.
        /// </summary>
        private object mInactivityId;

        private DispatcherTimer mInactivityTimer;

        /// <summary>
        /// Null while the countdown since the last activity has not yet ticked; set by the first
        /// tick, and cleared by resets and by refreshInactivity.
        /// </summary>
        private DateTime? mInactivityStartTime;

        static UpdateDisplay()
        {
            // Makes WPF look up this control's default style, and so its template, by the
            // UpdateDisplay type rather than by the Control base type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UpdateDisplay),
               new FrameworkPropertyMetadata(typeof(UpdateDisplay)));
        }

        /// <summary>
        /// Every instance starts with its own new UpdateController inside a new core; the
        /// UpdateController property can later swap in a different one.
        /// </summary>
        public UpdateDisplay()
        {
            mCore = new ControllerUICore();
            mCore.UpdateController = new UpdateController();
            // Subscribing before the values below are copied means a change raised by the core
            // from now on is mirrored into the dependency properties.
            mCore.PropertyChanged += new PropertyChangedEventHandler(mCore_PropertyChanged);

            // Converts by numeric value, so each ControllerUIState member must have the same
            // underlying number as the UpdateState member it should map to.
            UpdateState = (UpdateState)Enum.ToObject(typeof(UpdateState), mCore.State);
            Error = mCore.LastError;
            CurrentUpdate = mCore.CurrentUpdate;
            BytesDownloaded = mCore.BytesDownloaded;
        }
        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Any mouse movement counts as activity: it cancels a pending or active auto-hide and
            // restarts the countdown.
            refreshInactivity();
        }

        /// <summary>
        /// Hidden from the designer and serialization; the controller is configured through the
        /// dependency properties below instead.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public UpdateController UpdateController
        {
            get { return mCore.UpdateController; }
            set
            {
                // A null value or the instance already held is ignored, so the core is only told
                // about a real replacement.
                if (value != null && mCore.UpdateController != value)
                {
                    mCore.UpdateController = value;
                }
            }
        }

        #endregion

        #region DependencyProperties

        #region UpdateController DependencyProperties

        /// <summary>
        /// Pushed into the controller by its change callback and refreshed from the controller when
        /// the core reports UpdateController.ApplicationId.
        /// </summary>
        public static readonly DependencyProperty ApplicationIdProperty =
           DependencyProperty.Register(
                "ApplicationId",
                typeof(Guid),
                typeof(UpdateDisplay),
                new UIPropertyMetadata(Guid.Empty, OnApplicationIdPropertyChanged));

        public Guid ApplicationId
        {
            get { return (Guid)GetValue(ApplicationIdProperty); }
            set { SetValue(ApplicationIdProperty, value); }
        }

        /// <summary>
        /// Copies the new value to the controller only when it differs; together with WPF raising
        /// this callback only on an actual change, that stops the controller-to-property mirror in
        /// mCore_PropertyChanged from looping.
        /// </summary>
        private static void OnApplicationIdPropertyChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            UpdateDisplay sender = o as UpdateDisplay;
            if (sender != null)
            {
                if (e.NewValue != null && (sender.UpdateController.ApplicationId != (Guid)e.NewValue))
                {
                    sender.UpdateController.ApplicationId = (Guid)e.NewValue;
                }
            }
        }

        /// <summary>
        /// Forwarded to the controller the same way as ApplicationId, with an inequality check
        /// guarding the round trip.
        /// </summary>
        public static readonly DependencyProperty PublicKeyTokenProperty =
          DependencyProperty.Register(
           "PublicKeyToken",
           typeof(String),
           typeof(UpdateDisplay),
           new UIPropertyMetadata(string.Empty, OnPublicKeyTokenPropertyChanged));

        public string PublicKeyToken
        {
            get { return (string)GetValue(PublicKeyTokenProperty); }
            set { SetValue(PublicKeyTokenProperty, value); }
        }

        private static void OnPublicKeyTokenPropertyChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            UpdateDisplay sender = o as UpdateDisplay;
            if (sender != null)
            {
                // The null check lets a cleared value leave the controller's token as it is rather
                // than overwrite it with null.
                if (e.NewValue != null && (sender.UpdateController.PublicKeyToken != (string)e.NewValue))
                {
                    sender.UpdateController.PublicKeyToken = (string)e.NewValue;
                }
            }
        }

        /// <summary>
        /// Location the controller is told to check for updates; mirrored in both directions like
        /// the other controller settings.
        /// </summary>
        public static readonly DependencyProperty UpdateLocationProperty =
                DependencyProperty.Register(
                    "UpdateLocation",
                    typeof(string),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(string.Empty, OnUpdateLocationPropertyChanged));

        public string UpdateLocation
        {
            get { return (string)GetValue(UpdateLocationProperty); }
            set { SetValue(UpdateLocationProperty, value); }
        }

        private static void OnUpdateLocationPropertyChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            UpdateDisplay sender = o as UpdateDisplay;
            if (sender != null)
            {
                if (e.NewValue != null && sender.UpdateController.UpdateLocation != (string)e.NewValue)
                {
                    sender.UpdateController.UpdateLocation = (string)e.NewValue;
                }
            }
        }

        /// <summary>
        /// When true, the Version property is coerced to the entry assembly's version rather than
        /// keeping the value that was set.
        /// </summary>
        public static readonly DependencyProperty UseHostAssemblyVersionProperty =
                DependencyProperty.Register(
                    "UseHostAssemblyVersion",
                    typeof(bool),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(false, OnUseHostAssemblyVersionPropertyChanged));

        public bool UseHostAssemblyVersion
        {
            get { return (bool)GetValue(UseHostAssemblyVersionProperty); }
            set { SetValue(UseHostAssemblyVersionProperty, value); }
        }

        private static void OnUseHostAssemblyVersionPropertyChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            UpdateDisplay sender = o as UpdateDisplay;
            // Besides the usual null and inequality guards, this callback also checks that a
            // controller is present before forwarding.
            if (sender != null && e.NewValue != null && sender.UpdateController != null &&
                sender.UpdateController.UseHostAssemblyVersion != (bool)e.NewValue)
            {
                sender.UpdateController.UseHostAssemblyVersion = (bool)e.NewValue;
                // Re-runs CoerceVersion so Version switches to, or back from, the host assembly
                // version straight away instead of waiting for the next set.
                sender.CoerceValue(UpdateDisplay.VersionProperty);
            }
        }

        /// <summary>
        /// Forwarded to the controller whenever it changes; there is no inequality check, so the
        /// controller receives the value even when it already holds it.
        /// </summary>
        public static readonly DependencyProperty EnableAutoChainingProperty =
                DependencyProperty.Register(
                    "EnableAutoChaining",
                    typeof(bool),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(false, OnEnableAutoChainingPropertyChanged));

        public bool EnableAutoChaining
        {
            get
            {
                return (bool)GetValue(EnableAutoChainingProperty);
            }
            set
            {
                SetValue(EnableAutoChainingProperty, value);
            }
        }

        private static void OnEnableAutoChainingPropertyChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            UpdateDisplay sender = o as UpdateDisplay;
            // WPF calls this only when the effective value changes, so the unconditional
            // assignment below runs once per real change.
            if (sender != null && e.NewValue != null && sender.UpdateController != null)
            {
                sender.UpdateController.EnableAutoChaining = (bool)e.NewValue;
            }
        }

        public static readonly DependencyProperty EnableTestUpdatesProperty =
                DependencyProperty.Register(
                    "EnableTestUpdates",
                    typeof(bool),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(false, OnEnableTestUpdatesPropertyChanged));

        /// <summary>
        /// Resource-based category and description attributes give the designer localized text for
        /// this setting.
        /// </summary>
        [ResourceCategory("Category_UpdateSettings"), DefaultValue(false),
        ResourceDescription("Description_EnableTestUpdates")]
        public bool EnableTestUpdates
        {
            get { return (bool)GetValue(EnableTestUpdatesProperty); }
            set { SetValue(EnableTestUpdatesProperty, value); }
        }

        private static void OnEnableTestUpdatesPropertyChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            UpdateDisplay sender = o as UpdateDisplay;
            if (sender != null && e.NewValue != null && sender.UpdateController != null)
            {
                sender.UpdateController.EnableTestUpdates = (bool)e.NewValue;
            }
        }
        /// <summary>
        /// Read-only to callers: only the inactivity logic sets it, through the private key, and a
        /// template can bind to it to hide the control.
        /// </summary>
        private static readonly DependencyPropertyKey AutoHidePropertyKey =
                DependencyProperty.RegisterReadOnly(
                    "AutoHide",
                    typeof(bool),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(false)
                    );

        public static readonly DependencyProperty AutoHideProperty = AutoHidePropertyKey.DependencyProperty;

        [Browsable(false)]
        public bool AutoHide
        {
            get { return (bool)GetValue(AutoHideProperty); }
            private set { SetValue(AutoHidePropertyKey, value); }
        }

        /// <summary>
        /// Stored as a string so XAML can set it directly; the change callback parses it into a
        /// System.Version for the controller, and CoerceVersion may replace it with the host
        /// assembly version.
        /// </summary>
        public static readonly DependencyProperty VersionProperty =
                DependencyProperty.Register(
                    "Version",
                    typeof(string),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata("1.0.0.0", OnVersionPropertyChanged, CoerceVersion)
                    );

        public string Version
        {
            get { return (string)GetValue(VersionProperty); }
            set { SetValue(VersionProperty, value); }
        }

        /// <summary>
        /// Parses the new string and hands the result to the controller, but only while
        /// UseHostAssemblyVersion is off.
        /// </summary>
        private static void OnVersionPropertyChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            UpdateDisplay sender = o as UpdateDisplay;
            if (sender != null && e.NewValue != null && !sender.UseHostAssemblyVersion)
            {
                // A parameterless Version is 0.0, so that is the value left for the fallback path
                // when parsing fails.
                Version v = new Version();

                try
                {
                    v = new Version(e.NewValue.ToString());
                }
                catch (Exception)
                {
                    // Replaces the bad text with "0.0", which re-enters this callback, parses, and
                    // so sets the controller version to 0.0.
                    sender.Version = v.ToString();
                    return;
                }

                sender.UpdateController.Version = v;
            }
        }

        /// <summary>
        /// Coercion runs on every set and whenever CoerceValue is called, so the host version
        /// always wins while UseHostAssemblyVersion is on, whatever was assigned.
        /// </summary>
        private static object CoerceVersion(DependencyObject o, object value)
        {
            UpdateDisplay sender = o as UpdateDisplay;

            if (sender.UseHostAssemblyVersion)
            {
                // At design time the entry assembly is the designer's own, so the fallback below
                // is used there instead.
                if (!DesignerProperties.GetIsInDesignMode(sender))
                {
                    Assembly entryAssembly = Assembly.GetEntryAssembly();
                    // GetEntryAssembly returns null when the process was not started from a
                    // managed executable, which also leads to the fallback.
                    if (entryAssembly != null)
                    {
                        return entryAssembly.GetName().Version.ToString();
                    }
                }

                return "0.0.0.0";
            }

            // With UseHostAssemblyVersion off the assigned string passes through unchanged.
            return value;
        }

        public static readonly DependencyProperty ControlledRolloutEnabledProperty =
                DependencyProperty.Register(
                    "ControlledRolloutEnabled",
                    typeof(bool),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(false, OnControlledRolloutEnabledPropertyChanged));

        public bool ControlledRolloutEnabled
        {
            get
            {
                return (bool)GetValue(ControlledRolloutEnabledProperty);
            }
            set
            {
                SetValue(ControlledRolloutEnabledProperty, value);
            }
        }

        private static void OnControlledRolloutEnabledPropertyChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // Forwarded only when it differs from the controller's value, which keeps the two-way
            // mirror from repeating.
            UpdateDisplay sender = o as UpdateDisplay;
            if (sender != null && e.NewValue != null && sender.UpdateController.ControlledRolloutEnabled != (bool)e.NewValue)
            {
                sender.UpdateController.ControlledRolloutEnabled = (bool)e.NewValue;
            }
        }

        /// <summary>
        /// Defaults to 24; the change callback rejects zero and negative values.
        /// </summary>
        public static readonly DependencyProperty ControlledRolloutHoursProperty =
                DependencyProperty.Register(
                    "ControlledRolloutHours",
                    typeof(int),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(24, OnControlledRolloutHoursPropertyChanged));

        public int ControlledRolloutHours
        {
            get
            {
                return (int)GetValue(ControlledRolloutHoursProperty);
            }
            set
            {
                SetValue(ControlledRolloutHoursProperty, value);
            }
        }

        /// <summary>
        /// Validates after the fact rather than through a ValidateValueCallback, so an invalid
        /// value is briefly stored before being reverted.
        /// </summary>
        private static void OnControlledRolloutHoursPropertyChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            UpdateDisplay sender = o as UpdateDisplay;
            if (sender != null && e.NewValue != null)
            {
                // For example setting 0 or -5 while the old value is 24 writes 24 back; that
                // nested call passes this check and finds the controller already holding 24, so
                // nothing more changes.
                if ((int)e.NewValue <= 0)
                {
                    sender.ControlledRolloutHours = (int)e.OldValue;
                    return;
                }

                if (sender.UpdateController.ControlledRolloutHours != (int)e.NewValue)
                {
                    sender.UpdateController.ControlledRolloutHours = (int)e.NewValue;
                }
            }
        }

        /// <summary>
        /// Mirrored into and out of the controller like the other boolean settings, with an
        /// inequality guard.
        /// </summary>
        public static readonly DependencyProperty DisableControllerIpcProperty =
                DependencyProperty.Register(
                    "DisableControllerIpc",
                    typeof(bool),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(false, OnDisableControllerIpcPropertyChanged));

        public bool DisableControllerIpc
        {
            get
            {
                return (bool)GetValue(DisableControllerIpcProperty);
            }
            set
            {
                SetValue(DisableControllerIpcProperty, value);
            }
        }

        private static void OnDisableControllerIpcPropertyChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            UpdateDisplay sender = o as UpdateDisplay;
            if (sender != null && e.NewValue != null && sender.UpdateController.DisableControllerIpc != (bool)e.NewValue)
            {
                sender.UpdateController.DisableControllerIpc = (bool)e.NewValue;
            }
        }

        /// <summary>
        /// Defaults to UpdateElevationType.UAC and is forwarded to the controller when it differs.
        /// </summary>
        public static readonly DependencyProperty ElevationTypeProperty =
                DependencyProperty.Register(
                    "ElevationType",
                    typeof(UpdateElevationType),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(UpdateElevationType.UAC, OnElevationTypePropertyChanged));

        public UpdateElevationType ElevationType
        {
            get
            {
                return (UpdateElevationType)GetValue(ElevationTypeProperty);
            }
            set
            {
                SetValue(ElevationTypeProperty, value);
            }
        }

        private static void OnElevationTypePropertyChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            UpdateDisplay sender = o as UpdateDisplay;
            if (sender != null && e.NewValue != null &&
                sender.UpdateController.ElevationType != (UpdateElevationType)e.NewValue)
            {
                sender.UpdateController.ElevationType = (UpdateElevationType)e.NewValue;
            }
        }

        public static readonly DependencyProperty PreferredDownloadPathProperty =
                DependencyProperty.Register(
                    "PreferredDownloadPath",
                    typeof(string),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(string.Empty, OnPreferredDownloadPathPropertyChanged));

        public string PreferredDownloadPath
        {
            get
            {
                return (string)GetValue(PreferredDownloadPathProperty);
            }
            set
            {
                SetValue(PreferredDownloadPathProperty, value);
            }
        }

        /// <summary>
        /// Unlike most callbacks here, a null new value is passed through, since "as string" yields
        /// null for it and no null check is made.
        /// </summary>
        private static void OnPreferredDownloadPathPropertyChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            UpdateDisplay sender = o as UpdateDisplay;
            if (sender != null)
            {
                sender.UpdateController.PreferredDownloadPath = e.NewValue as string;
            }
        }

        /// <summary>
        /// The domain, user name and password below are each forwarded to the controller whenever a
        /// non-null value is set.
        /// </summary>
        public static readonly DependencyProperty UpdateLocationDomainProperty =
                DependencyProperty.Register(
                    "UpdateLocationDomain",
                    typeof(string),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(string.Empty, OnUpdateLocationDomainPropertyChanged));

        public string UpdateLocationDomain
        {
            get
            {
                return (string)GetValue(UpdateLocationDomainProperty);
            }
            set
            {
                SetValue(UpdateLocationDomainProperty, value);
            }
        }

        private static void OnUpdateLocationDomainPropertyChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            UpdateDisplay sender = o as UpdateDisplay;
            if (sender != null && e.NewValue != null)
            {
                sender.UpdateController.UpdateLocationDomain = (string)e.NewValue;
            }
        }

        public static readonly DependencyProperty UpdateLocationPasswordProperty =
                DependencyProperty.Register(
                    "UpdateLocationPassword",
                    typeof(string),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(string.Empty, OnUpdateLocationPasswordPropertyChanged));

        public string UpdateLocationPassword
        {
            get
            {
                return (string)GetValue(UpdateLocationPasswordProperty);
            }
            set
            {
                SetValue(UpdateLocationPasswordProperty, value);
            }
        }

        /// <summary>
        /// A null new value is skipped, so clearing the property leaves the controller's password
        /// unchanged.
        /// </summary>
        private static void OnUpdateLocationPasswordPropertyChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            UpdateDisplay sender = o as UpdateDisplay;
            if (sender != null && e.NewValue != null)
            {
                sender.UpdateController.UpdateLocationPassword = (string)e.NewValue;
            }
        }

        public static readonly DependencyProperty UpdateLocationUserNameProperty =
                DependencyProperty.Register(
                    "UpdateLocationUserName",
                    typeof(string),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(string.Empty, OnUpdateLocationUserNamePropertyChanged));

        public string UpdateLocationUserName
        {
            get
            {
                return (string)GetValue(UpdateLocationUserNameProperty);
            }
            set
            {
                SetValue(UpdateLocationUserNameProperty, value);
            }
        }

        private static void OnUpdateLocationUserNamePropertyChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            UpdateDisplay sender = o as UpdateDisplay;
            if (sender != null && e.NewValue != null)
            {
                sender.UpdateController.UpdateLocationUserName = (string)e.NewValue;
            }
        }
        #endregion

        #region UpdateDisplay DependencyProperties

        /// <summary>
        /// Has no change callback and isn't sent to the controller; it exists only for the template
        /// to display.
        /// </summary>
        public static readonly DependencyProperty ApplicationNameProperty =
                DependencyProperty.Register(
                    "ApplicationName",
                    typeof(string),
                    typeof(UpdateDisplay));

        public string ApplicationName
        {
            get { return (string)GetValue(ApplicationNameProperty); }
            set { SetValue(ApplicationNameProperty, value); }
        }

        /// <summary>
        /// Defaults to true; gates both the automatic first check in checkAutoStart and the recheck
        /// timer in startRecheckTimerIfNeeded.
        /// </summary>
        public static readonly DependencyProperty AutoStartProperty =
               DependencyProperty.Register(
                   "AutoStart",
                   typeof(bool),
                   typeof(UpdateDisplay), new PropertyMetadata(true));

        public bool AutoStart
        {
            get { return (bool)GetValue(AutoStartProperty); }
            set { SetValue(AutoStartProperty, value); }
        }

        /// <summary>
        /// Chooses between checking or applying (CheckOrApply, the default) and opening the details
        /// view (ShowForm) when the main button is clicked.
        /// </summary>
        public static readonly DependencyProperty ClickActionProperty =
                DependencyProperty.Register(
                    "ClickAction",
                    typeof(UpdateControlClickAction),
                    typeof(UpdateDisplay),
                    new PropertyMetadata(UpdateControlClickAction.CheckOrApply));

        public UpdateControlClickAction ClickAction
        {
            get { return (UpdateControlClickAction)GetValue(ClickActionProperty); }
            set { SetValue(ClickActionProperty, value); }
        }

        /// <summary>
        /// Defaults to Loose; stored only for the template, with no logic in this class reading it.
        /// </summary>
        public static readonly DependencyProperty DisplayModeProperty =
                DependencyProperty.Register(
                    "DisplayMode",
                    typeof(ControllerDisplayMode),
                    typeof(UpdateDisplay),
                    new PropertyMetadata(ControllerDisplayMode.Loose));

        public ControllerDisplayMode DisplayMode
        {
            get { return (ControllerDisplayMode)GetValue(DisplayModeProperty); }
            set { SetValue(DisplayModeProperty, value); }
        }

        /// <summary>
        /// Rebuilt by updateToolTip after EndInit and after every core notification, so a value set
        /// from outside is replaced on the next rebuild.
        /// </summary>
        public static readonly DependencyProperty ToolTipTextProperty =
                DependencyProperty.Register(
                    "ToolTipText",
                    typeof(string),
                    typeof(UpdateDisplay));

        public string ToolTipText
        {
            get { return (string)GetValue(ToolTipTextProperty); }
            set { SetValue(ToolTipTextProperty, value); }
        }

        /// <summary>
        /// Builds the tooltip as the core's long status text plus an optional hint line; the hints
        /// follow exactly the same conditions mClickButton_Click uses, so the two must change
        /// together.
        /// </summary>
        private void updateToolTip()
        {
            // The custom ready-to-apply and no-update texts are passed so the long text can use
            // them in place of the built-in wording.
            string ret = ControllerDisplay.GetLongText(mCore, false, ReadyToApplyCustomText, NoUpdateCustomText);

            string ExtraText = null;
            if (ClickAction == UpdateControlClickAction.CheckOrApply)
            {
                // Check if it's possible to click the button to apply the update or enable a re-check of the update.
                if (mCore.UpdateController != null && !mCore.UpdateController.IsBusy)
                {
                    // Standby offers a check, ReadyToApply offers to apply, and any other state
                    // with a recorded error offers a new check; a busy controller gets no hint at
                    // all.
                    if (mCore.State == ControllerUIState.Standby)
                    {
                        ExtraText = Controller.Properties.Resources.UpdateControl_ToolTip_ClickToStart;
                    }
                    else if (mCore.State == ControllerUIState.ReadyToApply)
                    {
                        ExtraText = Controller.Properties.Resources.UpdateControl_ToolTip_ClickToApply;
                    }
                    else if (mCore.LastError != null)
                    {
                        ExtraText = Controller.Properties.Resources.UpdateControl_ToolTip_ClickToStart;
                    }
                }
            }           
            else if (ClickAction == UpdateControlClickAction.ShowForm)
            {
                // Always show the change form.
                ExtraText = Controller.Properties.Resources.UpdateControl_ToolTip_ClickToShowForm;
            }

            // For example long text "Update available" with the apply hint becomes two lines
            // joined by Environment.NewLine; with no hint the long text is used alone.
            if (!string.IsNullOrEmpty(ExtraText))
            {
                ToolTipText = ret + Environment.NewLine + ExtraText;
            }
            else
            {
                ToolTipText = ret;
            }
        }

        /// <summary>
        /// Mirrors the core's current update, except that it is forced to null while the core state
        /// is ActionNeeded.
        /// </summary>
        public static readonly DependencyProperty CurrentUpdateProperty =
                DependencyProperty.Register(
                    "CurrentUpdate",
                    typeof(UpdateInformation),
                    typeof(UpdateDisplay));

        public UpdateInformation CurrentUpdate
        {
            get { return (UpdateInformation)GetValue(CurrentUpdateProperty); }
            set { SetValue(CurrentUpdateProperty, value); }
        }

        /// <summary>
        /// Updated from the core's BytesDownloaded notification, which also recomputes the
        /// percentage, the indeterminate flag and the time estimate.
        /// </summary>
        public static readonly DependencyProperty BytesDownloadedProperty =
                DependencyProperty.Register(
                    "BytesDownloaded",
                    typeof(long),
                    typeof(UpdateDisplay));

        [Browsable(false)]
        public long BytesDownloaded
        {
            get { return (long)GetValue(BytesDownloadedProperty); }
            private set { SetValue(BytesDownloadedProperty, value); }
        }

        /// <summary>
        /// Starts true and becomes false once any bytes have arrived, letting a template show an
        /// indeterminate progress bar until then.
        /// </summary>
        public static readonly DependencyProperty DownloadProgressIsNondeterministicProperty =
                DependencyProperty.Register(
                    "DownloadProgressIsNondeterministic",
                    typeof(bool),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(true));

        [Browsable(false)]
        public bool DownloadProgressIsNondeterministic
        {
            get { return (bool)GetValue(DownloadProgressIsNondeterministicProperty); }
            private set { SetValue(DownloadProgressIsNondeterministicProperty, value); }
        }

        /// <summary>
        /// Percentage from 0 to 100 rounded to two decimals, computed in updateDownloadProperties.
        /// </summary>
        public static readonly DependencyProperty PercentDownloadedProperty =
                DependencyProperty.Register(
                    "PercentDownloaded",
                    typeof(double),
                    typeof(UpdateDisplay));

        public double PercentDownloaded
        {
            get { return (double)GetValue(PercentDownloadedProperty); }
            private set { SetValue(PercentDownloadedProperty, value); }
        }

        /// <summary>
        /// Copied from the core on its TotalBytes notification; 0 means the size isn't known, which
        /// keeps PercentDownloaded at 0.
        /// </summary>
        public static readonly DependencyProperty TotalBytesProperty =
                DependencyProperty.Register(
                    "TotalBytes",
                    typeof(long),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(0L));

        public long TotalBytes
        {
            get { return (long)GetValue(TotalBytesProperty); }
            set { SetValue(TotalBytesProperty, value); }
        }

        /// <summary>
        /// Left at its previous value whenever the measured rate isn't positive, so it only updates
        /// while bytes are actually arriving.
        /// </summary>
        public static readonly DependencyProperty EstimatedDownloadTimeRemainingProperty =
                DependencyProperty.Register(
                    "EstimatedDownloadTimeRemaining",
                    typeof(TimeSpan),
                    typeof(UpdateDisplay));

        [Browsable(false)]
        public TimeSpan EstimatedDownloadTimeRemaining
        {
            get { return (TimeSpan)GetValue(EstimatedDownloadTimeRemainingProperty); }
            private set { SetValue(EstimatedDownloadTimeRemainingProperty, value); }
        }

        /// <summary>
        /// Last error reported by the core; its presence changes what both the main button and the
        /// details action button do.
        /// </summary>
        public static readonly DependencyProperty ErrorProperty =
                DependencyProperty.Register(
                    "Error",
                    typeof(Exception),
                    typeof(UpdateDisplay));

        public Exception Error
        {
            get { return (Exception)GetValue(ErrorProperty); }
            private set { SetValue(ErrorProperty, value); }
        }

        /// <summary>
        /// Mirrors the core state; entering Downloading arms the reset of the transfer-rate
        /// baseline used for the time estimate.
        /// </summary>
        public static readonly DependencyProperty UpdateStateProperty =
                DependencyProperty.Register(
                    "UpdateState",
                    typeof(UpdateState),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(new PropertyChangedCallback(UpdateStateChanged)));

        public UpdateState UpdateState
        {
            get { return (UpdateState)GetValue(UpdateStateProperty); }
            set { SetValue(UpdateStateProperty, value); }
        }

        /// <summary>
        /// Only sets a flag; the baseline itself is taken at the next BytesDownloaded notification,
        /// so the first sample of a download becomes its starting point.
        /// </summary>
        private static void UpdateStateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if ((UpdateState)e.NewValue == Wpf.UpdateState.Downloading)
            {
                ((UpdateDisplay)o).mResetDownloadInitiatedTime = true;
            }
        }

        /// <summary>
        /// Opened through ShowDetailsForm and closed by the close button; while true the inactivity
        /// timer won't raise AutoHide.
        /// </summary>
        public static readonly DependencyProperty IsDetailsOpenProperty =
                DependencyProperty.Register(
                    "IsDetailsOpen",
                    typeof(bool),
                    typeof(UpdateDisplay),
                        new UIPropertyMetadata(false)
                    );

        [Browsable(false)]
        public bool IsDetailsOpen
        {
            get { return (bool)GetValue(IsDetailsOpenProperty); }
            set { SetValue(IsDetailsOpenProperty, value); }
        }

        /// <summary>
        /// Read-only from code; a caller fills the dictionary, and ApplyUpdate passes it to the
        /// controller unless it is empty.
        /// </summary>
        public static readonly DependencyProperty InitialSharedPropertiesProperty =
                DependencyProperty.Register(
                    "InitialSharedProperties",
                    typeof(IDictionary),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(new Hashtable())
                    );

        public IDictionary InitialSharedProperties
        {
            get
            {
                return (IDictionary)GetValue(InitialSharedPropertiesProperty);
            }
        }

        /// <summary>
        /// Passed unchanged to the controller when the update is applied.
        /// </summary>
        public static readonly DependencyProperty ApplyUpdateOptionsProperty =
                DependencyProperty.Register(
                    "ApplyUpdateOptions",
                    typeof(ApplyUpdateOptions),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(ApplyUpdateOptions.Default)
                    );

        public ApplyUpdateOptions ApplyUpdateOptions
        {
            get
            {
                return (ApplyUpdateOptions)GetValue(ApplyUpdateOptionsProperty);
            }
            set
            {
                SetValue(ApplyUpdateOptionsProperty, value);
            }
        }

        public static readonly DependencyProperty ReadyToApplyImageLargeProperty =
                DependencyProperty.Register(
                    "ReadyToApplyImageLarge",
                    typeof(ImageSource),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(null, OnReadyToApplyImageLargePropertyChanged));

        public ImageSource ReadyToApplyImageLarge
        {
            get { return (ImageSource)GetValue(ReadyToApplyImageLargeProperty); }
            set { SetValue(ReadyToApplyImageLargeProperty, value); }
        }

        /// <summary>
        /// Keeps IsReadyToApplyImageLargePresent in step so a template can switch to the custom
        /// image only when one is set.
        /// </summary>
        private static void OnReadyToApplyImageLargePropertyChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((UpdateDisplay)o).IsReadyToApplyImageLargePresent = (e.NewValue != null);
        }

        /// <summary>
        /// Read-only flag set only by the ReadyToApplyImageLarge callback.
        /// </summary>
        private static readonly DependencyPropertyKey IsReadyToApplyImageLargePresentPropertyKey =
                DependencyProperty.RegisterReadOnly(
                    "IsReadyToApplyImageLargePresent",
                    typeof(bool),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(null)
                    );

        public static readonly DependencyProperty IsReadyToApplyImageLargePresentProperty =
            IsReadyToApplyImageLargePresentPropertyKey.DependencyProperty;

        [Browsable(false)]
        public bool IsReadyToApplyImageLargePresent
        {
            get { return (bool)GetValue(IsReadyToApplyImageLargePresentProperty); }
            private set { SetValue(IsReadyToApplyImageLargePresentPropertyKey, value); }
        }

        public static readonly DependencyProperty ReadyToApplyImageSmallProperty =
            DependencyProperty.Register(
                    "ReadyToApplyImageSmall",
                    typeof(ImageSource),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(null, OnReadyToApplyImageSmallPropertyChanged));

        public ImageSource ReadyToApplyImageSmall
        {
            get { return (ImageSource)GetValue(ReadyToApplyImageSmallProperty); }
            set { SetValue(ReadyToApplyImageSmallProperty, value); }
        }

        /// <summary>
        /// Keeps IsReadyToApplyImageSmallPresent true exactly while a small ready-to-apply image is
        /// set.
        /// </summary>
        private static void OnReadyToApplyImageSmallPropertyChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((UpdateDisplay)o).IsReadyToApplyImageSmallPresent = (e.NewValue != null);
        }

        private static readonly DependencyPropertyKey IsReadyToApplyImageSmallPresentPropertyKey =
            DependencyProperty.RegisterReadOnly(
                    "IsReadyToApplyImageSmallPresent",
                    typeof(bool),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(false)
                    );

        public static readonly DependencyProperty IsReadyToApplyImageSmallPresentProperty =
            IsReadyToApplyImageSmallPresentPropertyKey.DependencyProperty;

        [Browsable(false)]
        public bool IsReadyToApplyImageSmallPresent
        {
            get { return (bool)GetValue(IsReadyToApplyImageSmallPresentProperty); }
            private set { SetValue(IsReadyToApplyImageSmallPresentPropertyKey, value); }
        }

        /// <summary>
        /// Passed to ControllerDisplay.GetLongText when the tooltip is built.
        /// </summary>
        public static readonly DependencyProperty ReadyToApplyCustomTextProperty =
            DependencyProperty.Register(
                    "ReadyToApplyCustomText",
                    typeof(String),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(string.Empty)
                    );

        public String ReadyToApplyCustomText
        {
            get { return (string)GetValue(ReadyToApplyCustomTextProperty); }
            set { SetValue(ReadyToApplyCustomTextProperty, value); }
        }

        public static readonly DependencyProperty NoUpdateImageLargeProperty =
                DependencyProperty.Register(
                    "NoUpdateImageLarge",
                    typeof(ImageSource),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(null, OnNoUpdateImageLargeChanged));

        public ImageSource NoUpdateImageLarge
        {
            get { return (ImageSource)GetValue(NoUpdateImageLargeProperty); }
            set { SetValue(NoUpdateImageLargeProperty, value); }
        }

        /// <summary>
        /// Keeps IsNoUpdateImageLargePresent true exactly while a large no-update image is set.
        /// </summary>
        private static void OnNoUpdateImageLargeChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((UpdateDisplay)o).IsNoUpdateImageLargePresent = (e.NewValue != null);
        }

        private static readonly DependencyPropertyKey IsNoUpdateImageLargePresentPropertyKey =
                DependencyProperty.RegisterReadOnly(
                    "IsNoUpdateImageLargePresent",
                    typeof(bool),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(false)
                    );

        private static readonly DependencyProperty IsNoUpdateImageLargePresentProperty =
            IsNoUpdateImageLargePresentPropertyKey.DependencyProperty;

        [Browsable(false)]
        public bool IsNoUpdateImageLargePresent
        {
            get { return (bool)GetValue(IsNoUpdateImageLargePresentProperty); }
            private set { SetValue(IsNoUpdateImageLargePresentPropertyKey, value); }
        }

        public static readonly DependencyProperty NoUpdateImageSmallProperty =
            DependencyProperty.Register(
                    "NoUpdateImageSmall",
                    typeof(ImageSource),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(null, OnNoUpdateImageSmallChanged));

        public ImageSource NoUpdateImageSmall
        {
            get { return (ImageSource)GetValue(NoUpdateImageSmallProperty); }
            set { SetValue(NoUpdateImageSmallProperty, value); }
        }

        /// <summary>
        /// Keeps IsNoUpdateImageSmallPresent true exactly while a small no-update image is set.
        /// </summary>
        private static void OnNoUpdateImageSmallChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((UpdateDisplay)o).IsNoUpdateImageSmallPresent = (e.NewValue != null);
        }

        private static readonly DependencyPropertyKey IsNoUpdateImageSmallPresentPropertyKey =
            DependencyProperty.RegisterReadOnly(
                    "IsNoUpdateImageSmallPresent",
                    typeof(bool),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(false)
                    );

        public static readonly DependencyProperty IsNoUpdateImageSmallPresentProperty =
            IsNoUpdateImageSmallPresentPropertyKey.DependencyProperty;

        [Browsable(false)]
        public bool IsNoUpdateImageSmallPresent
        {
            get { return (bool)GetValue(IsNoUpdateImageSmallPresentProperty); }
            private set { SetValue(IsNoUpdateImageSmallPresentPropertyKey, value); }
        }

        /// <summary>
        /// Passed to ControllerDisplay.GetLongText alongside ReadyToApplyCustomText.
        /// </summary>
        public static readonly DependencyProperty NoUpdateCustomTextProperty =
            DependencyProperty.Register(
                    "NoUpdateCustomText",
                    typeof(string),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(string.Empty)
                    );

        public string NoUpdateCustomText
        {
            get { return (string)GetValue(NoUpdateCustomTextProperty); }
            set { SetValue(NoUpdateCustomTextProperty, value); }
        }

        /// <summary>
        /// Overwritten with the controller's text on every core State notification.
        /// </summary>
        public static readonly DependencyProperty NoUpdateDisplayTextProperty =
            DependencyProperty.Register(
                    "NoUpdateDisplayText",
                    typeof(string),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(string.Empty)
                    );

        public string NoUpdateDisplayText
        {
            get { return (string)GetValue(NoUpdateDisplayTextProperty); }
            set { SetValue(NoUpdateDisplayTextProperty, value); }
        }

        /// <summary>
        /// Read-only copy of the controller's NoUpdateDisplayHtml, refreshed on every State
        /// notification.
        /// </summary>
        private static readonly DependencyPropertyKey NoUpdateDisplayHtmlPropertyKey =
                DependencyProperty.RegisterReadOnly(
                    "NoUpdateDisplayHtml",
                    typeof(string),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(string.Empty)
                    );

        public static readonly DependencyProperty NoUpdateDisplayHtmlProperty =
                NoUpdateDisplayHtmlPropertyKey.DependencyProperty;

        public string NoUpdateDisplayHtml
        {
            get { return (string)GetValue(NoUpdateDisplayHtmlProperty); }
            private set { SetValue(NoUpdateDisplayHtmlPropertyKey, value); }
        }

        /// <summary>
        /// The summary text and HTML have no change callbacks and are stored only for the template
        /// to bind to.
        /// </summary>
        public static readonly DependencyProperty SummaryCustomTextProperty =
                DependencyProperty.Register(
                    "SummaryCustomText",
                    typeof(string),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(string.Empty)
                    );

        public string SummaryCustomText
        {
            get { return (string)GetValue(SummaryCustomTextProperty); }
            set { SetValue(SummaryCustomTextProperty, value); }
        }

        public static readonly DependencyProperty SummaryCustomHtmlProperty =
                DependencyProperty.Register(
                    "SummaryCustomHtml",
                    typeof(string),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(string.Empty)
                    );

        public string SummaryCustomHtml
        {
            get { return (string)GetValue(SummaryCustomHtmlProperty); }
            set { SetValue(SummaryCustomHtmlProperty, value); }
        }

        /// <summary>
        /// Minutes between automatic rechecks while no update is found; 0, the default, turns
        /// rechecking off and removes the timer.
        /// </summary>
        public static readonly DependencyProperty RecheckDelayMinutesProperty =
                DependencyProperty.Register(
                    "RecheckDelayMinutes",
                    typeof(int),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(0, OnRecheckDelayMinutesChanged), ValidateRecheckDelayMinutes);

        public int RecheckDelayMinutes
        {
            get { return (int)GetValue(RecheckDelayMinutesProperty); }
            set { SetValue(RecheckDelayMinutesProperty, value); }
        }

        /// <summary>
        /// Rejects negative values and int.MaxValue itself; WPF throws on a set that fails
        /// validation, so such a value is never stored.
        /// </summary>
        private static bool ValidateRecheckDelayMinutes(object value)
        {
            int iValue = (int)value;
            return ((iValue >= 0) && (iValue < int.MaxValue));
        }

        /// <summary>
        /// Creates the timer on first use, otherwise restarts its run with a fresh token so a tick
        /// already queued for the old interval is ignored.
        /// </summary>
        private static void OnRecheckDelayMinutesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            UpdateDisplay d = o as UpdateDisplay;
            int minutes = (int)e.NewValue;

            if (minutes == 0)
            {
                if (d.mRecheckTimer != null)
                {
                    d.destroyRecheckTimer();
                }
            }
            else
            {
                if (d.mRecheckTimer == null)
                {
                    d.mRecheckId = new object();
                    d.mRecheckTimer = new DispatcherTimer();
                    d.mRecheckTimer.Tick += new EventHandler(d.mRecheckTimer_Tick);
                    d.mRecheckTimer.Tag = d.mRecheckId;
                }
                else
                {
                    d.resetRecheckTimer();
                }

                // The four-argument TimeSpan constructor is days, hours, minutes, seconds, so 90
                // gives an interval of 1 hour 30 minutes.
                d.mRecheckTimer.Interval = new TimeSpan(0, 0, minutes, 0);

                // The timer only runs if the control is currently waiting for action; otherwise it
                // is just configured and held stopped.
                d.startRecheckTimerIfNeeded();
            }
        }

        /// <summary>
        /// Unhooks the handler before dropping the timer, and clears the token so a tick still
        /// queued from this timer can't match.
        /// </summary>
        private void destroyRecheckTimer()
        {
            if (mRecheckTimer != null)
            {
                mRecheckTimer.Tick -= new EventHandler(mRecheckTimer_Tick);
                mRecheckTimer.Stop();
                mRecheckTimer = null;
                mRecheckId = null;
            }
        }

        /// <summary>
        /// Starts the recheck timer only when the control is loaded, outside the designer, allowed
        /// to auto-start, idle with no current update, and the core state is ActionNeeded; in every
        /// other case a running timer is stopped and given a new token.
        /// </summary>
        private void startRecheckTimerIfNeeded()
        {
            if (
                (!mIsInitializing) &&
                (!DesignerProperties.GetIsInDesignMode(this)) &&
                (AutoStart) &&
                (UpdateController != null) &&
                (UpdateController.CurrentUpdate == null) &&
                (UpdateController.CurrentAction == ControllerAction.None) &&
                (mCore.State == ControllerUIState.ActionNeeded) &&
                (mRecheckTimer != null)
                )
            {
                mRecheckTimer.Start();
            }
            else
            {
                if (mRecheckTimer != null)
                {
                    resetRecheckTimer();
                }
            }
        }

        /// <summary>
        /// Callers must ensure the timer exists; the new token invalidates ticks from the run that
        /// was just stopped.
        /// </summary>
        private void resetRecheckTimer()
        {
            mRecheckTimer.Stop();
            mRecheckId = new object();
            mRecheckTimer.Tag = mRecheckId;
        }

        /// <summary>
        /// A DispatcherTimer keeps ticking at its interval until stopped, so while nothing changes
        /// the state this can start a check on every interval.
        /// </summary>
        private void mRecheckTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer t = (DispatcherTimer)sender;

            // The state check also accepts Standby, so a tick can start a check even though the
            // timer is only started in ActionNeeded.
            if (
                (t.Tag == mRecheckId) &&    // Ignore stale recheck timers.
                ((mCore.State == ControllerUIState.ActionNeeded) || (mCore.State == ControllerUIState.Standby)))
            {
                ((IUpdateControl)this).BeginCheck();
            }
        }

        /// <summary>
        /// Seconds of inactivity before AutoHide becomes true; 0, the default, disables the
        /// inactivity timer.
        /// </summary>
        public static readonly DependencyProperty AutoHideDelaySecondsProperty =
                DependencyProperty.Register(
                    "AutoHideDelaySeconds",
                    typeof(int),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(0, OnAutoHideDelaySecondsChanged), ValidateAutoHideDelaySeconds
                );

        public int AutoHideDelaySeconds
        {
            get { return (int)GetValue(AutoHideDelaySecondsProperty); }
            set { SetValue(AutoHideDelaySecondsProperty, value); }
        }

        /// <summary>
        /// Same bounds as RecheckDelayMinutes: 0 up to int.MaxValue - 1.
        /// </summary>
        private static bool ValidateAutoHideDelaySeconds(object value)
        {
            int iValue = (int)value;
            return ((iValue >= 0) && (iValue < int.MaxValue));
        }

        /// <summary>
        /// Mirrors the recheck timer setup: creates the timer on first use, otherwise resets it,
        /// then sets the interval and starts it if allowed.
        /// </summary>
        private static void OnAutoHideDelaySecondsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            UpdateDisplay d = o as UpdateDisplay;
            int seconds = (int)e.NewValue;

            if (seconds == 0)
            {
                if (d.mInactivityTimer != null)
                {
                    d.destroyInactivityTimer();
                }
            }
            else
            {
                if (d.mInactivityTimer == null)
                {
                    d.mInactivityId = new object();
                    d.mInactivityTimer = new DispatcherTimer();
                    d.mInactivityTimer.Tick += new EventHandler(d.mInactivityTimer_Tick);
                    d.mInactivityTimer.Tag = d.mInactivityId;
                }
                else
                {
                    d.resetInactivityTimer();
                }

                // The three-argument TimeSpan constructor is hours, minutes, seconds, so 90 gives
                // 1 minute 30 seconds.
                d.mInactivityTimer.Interval = new TimeSpan(0, 0, seconds);

                d.startInactivityTimerIfNeeded();
            }
        }

        /// <summary>
        /// The countdown is held off while checking or updating and while an error is recorded, so
        /// the control stays visible then.
        /// </summary>
        private void startInactivityTimerIfNeeded()
        {
            if (
                (mInactivityTimer != null) &&
                (mCore.State != ControllerUIState.Checking) &&
                (mCore.State != ControllerUIState.Updating) &&
                (mCore.LastError == null) &&
                (!DesignerProperties.GetIsInDesignMode(this))
                )
            {
                mInactivityTimer.Start();
            }
        }

        /// <summary>
        /// Safe to call without a timer; besides stopping the run it forgets the first-tick time
        /// and shows the control again by clearing AutoHide.
        /// </summary>
        private void resetInactivityTimer()
        {
            if (mInactivityTimer != null)
            {
                mInactivityTimer.Stop();
                mInactivityId = new object();
                mInactivityTimer.Tag = mInactivityId;
                mInactivityStartTime = null;
                AutoHide = false;
            }
        }

        /// <summary>
        /// Leaves mInactivityId as it is; with the handler detached, ticks from the dropped timer
        /// can no longer arrive.
        /// </summary>
        private void destroyInactivityTimer()
        {
            if (mInactivityTimer != null)
            {
                mInactivityTimer.Tick -= new EventHandler(mInactivityTimer_Tick);
                mInactivityTimer.Stop();
                mInactivityTimer = null;
                mInactivityStartTime = null;
                AutoHide = false;
            }
        }

        /// <summary>
        /// Only the first tick of a run does anything: it hides the control unless the details view
        /// is open or the mouse is over it, in which case the run is stopped and waits for the next
        /// activity to restart it.
        /// </summary>
        private void mInactivityTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer t = (DispatcherTimer)sender;

            if ((t.Tag == mInactivityId) && (AutoHide == false))
            {
                if (mInactivityStartTime == null)
                {
                    mInactivityStartTime = DateTime.Now;
                    if (!IsDetailsOpen)
                    {
                        if (!IsMouseOver)
                        {
                            AutoHide = true;
                        }
                        else
                        {
                            // resetInactivityTimer stops the timer, so it only runs again after
                            // refreshInactivity or a change to AutoHideDelaySeconds.
                            resetInactivityTimer();
                        }
                    }
                    else
                    {
                        resetInactivityTimer();
                    }
                }
            }
            else
            {
                // A stale tick, or one arriving after the control was already hidden, stops the
                // timer that fired.
                t.Stop();
            }
        }

        /// <summary>
        /// Called on mouse movement, main-button clicks and every core notification; clears a
        /// recorded first tick and redraws, then restarts the countdown from zero if the state
        /// allows.
        /// </summary>
        private void refreshInactivity()
        {
            if ((AutoHideDelaySeconds != 0) && (mInactivityStartTime != null))
            {
                mInactivityStartTime = null;
                InvalidateVisual();
            }
            resetInactivityTimer();
            startInactivityTimerIfNeeded();
        }

        /// <summary>
        /// Defaults to true; the change callback adjusts MinHeight.
        /// </summary>
        public static readonly DependencyProperty ShowUpdateSummaryProperty =
            DependencyProperty.Register(
                    "ShowUpdateSummary",
                    typeof(bool),
                    typeof(UpdateDisplay),
                    new UIPropertyMetadata(true, OnShowUpdateSummaryChanged)
                );

        public bool ShowUpdateSummary
        {
            get { return (bool)GetValue(ShowUpdateSummaryProperty); }
            set { SetValue(ShowUpdateSummaryProperty, value); }
        }

        /// <summary>
        /// Acts only when the object is an UpdateDetailsDisplay; MinHeight becomes 272 when the
        /// summary is shown and 200 when it is hidden.
        /// </summary>
        internal static void OnShowUpdateSummaryChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if ((o != null) && (o is UpdateDetailsDisplay))
            {
                if ((bool)e.NewValue)
                {
                    (o as UpdateDisplay).MinHeight = 272;
                }
                else
                {
                    (o as UpdateDisplay).MinHeight = 200;
                }
            }
        }

        #endregion UpdateDisplay DependencyProperties

        #endregion DependencyProperties

        #region Events

        #region UpdateReady

        /// <summary>
        /// Bubbles, so a parent element can handle it without a reference to this control.
        /// </summary>
        public static RoutedEvent UpdateReadyEvent = EventManager.RegisterRoutedEvent(
                "UpdateReady", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UpdateDisplay));

        public event RoutedEventHandler UpdateReady
        {
            add { AddHandler(UpdateReadyEvent, value); }
            remove { RemoveHandler(UpdateReadyEvent, value); }
        }

        /// <summary>
        /// Raised from handleUpdateReady when the core reaches ReadyToApply without an error;
        /// subclasses can override to add to or replace the raising.
        /// </summary>
        protected virtual void OnUpdateReady()
        {
            RoutedEventArgs args = new RoutedEventArgs();
            args.RoutedEvent = UpdateReadyEvent;
            RaiseEvent(args);
        }

        #endregion UpdateReady

        #endregion Events

        #region Members

        #region Internal Methods

        /// <summary>
        /// Central sync point: each core notification is applied to the matching dependency
        /// property, and a few also drive timers, events and progress figures; the tooltip is
        /// rebuilt after each notification.
        /// </summary>
        private void mCore_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The core may notify from another thread; dependency properties can only be set on
            // the dispatcher thread, so the same call is re-made there synchronously at DataBind
            // priority and this invocation returns.
            if (Dispatcher.Thread != System.Threading.Thread.CurrentThread)
            {
                Dispatcher.Invoke(DispatcherPriority.DataBind, new PropertyChangedEventHandler(mCore_PropertyChanged), sender, e);
                return;
            }

            refreshInactivity();

            if (AutoHideDelaySeconds != 0)
            {
                AutoHide = false;
            }

            // Controller setting names carry the "UpdateController." prefix; each setter below
            // re-enters the matching change callback, whose guards and WPF's change-only callbacks
            // end the round trip.
            if (e.PropertyName == "UpdateController.ApplicationId")
            {
                ApplicationId = mCore.UpdateController.ApplicationId;
            }

            if (e.PropertyName == "UpdateController.PublicKeyToken")
            {
                PublicKeyToken = mCore.UpdateController.PublicKeyToken;
            }

            if (e.PropertyName == "UpdateController.UpdateLocation")
            {
                UpdateLocation = mCore.UpdateController.UpdateLocation;
            }

            if (e.PropertyName == "UpdateController.UseHostAssemblyVersion")
            {
                UseHostAssemblyVersion = mCore.UpdateController.UseHostAssemblyVersion;
            }

            if (e.PropertyName == "UpdateController.Version")
            {
                // Setting Version here runs CoerceVersion as usual, so with UseHostAssemblyVersion
                // on the host version replaces the controller's value.
                Version = UpdateController.Version.ToString();
            }

            if (e.PropertyName == "UpdateController.ControlledRolloutEnabled")
            {
                ControlledRolloutEnabled = UpdateController.ControlledRolloutEnabled;
            }

            if (e.PropertyName == "UpdateController.ControlledRolloutHours")
            {
                ControlledRolloutHours = UpdateController.ControlledRolloutHours;
            }

            if (e.PropertyName == "UpdateController.DisableControllerIpc")
            {
                DisableControllerIpc = UpdateController.DisableControllerIpc;
            }

            if (e.PropertyName == "UpdateController.ElevationType")
            {
                ElevationType = UpdateController.ElevationType;
            }

            if (e.PropertyName == "UpdateController.PreferredDownloadPath")
            {
                PreferredDownloadPath = UpdateController.PreferredDownloadPath;
            }

            if (e.PropertyName == "UpdateController.UpdateLocationDomain")
            {
                UpdateLocationDomain = UpdateController.UpdateLocationDomain;
            }

            if (e.PropertyName == "UpdateController.UpdateLocationPassword")
            {
                UpdateLocationPassword = UpdateController.UpdateLocationPassword;
            }

            if (e.PropertyName == "UpdateController.UpdateLocationUserName")
            {
                UpdateLocationUserName = UpdateController.UpdateLocationUserName;
            }

            if (e.PropertyName == "UpdateController.EnableAutoChaining")
            {
                EnableAutoChaining = UpdateController.EnableAutoChaining;
            }

            if (e.PropertyName == "UpdateController.EnableTestUpdates")
            {
                EnableTestUpdates = UpdateController.EnableTestUpdates;
            }

            // Copying BytesDownloaded must come first because updateDownloadProperties reads the
            // dependency property, not the core.
            if (e.PropertyName == "BytesDownloaded")
            {
                BytesDownloaded = mCore.BytesDownloaded;
                updateDownloadProperties();
            }

            if (e.PropertyName == "CurrentUpdate")
            {
                // While action is needed no current update is shown, even if the core still holds
                // one.
                if (mCore.State == ControllerUIState.ActionNeeded)
                {
                    CurrentUpdate = null;
                }
                else
                {
                    CurrentUpdate = mCore.CurrentUpdate;
                }
            }

            if (e.PropertyName == "TotalBytes")
            {
                TotalBytes = mCore.TotalBytes;
            }

            if (e.PropertyName == "State")
            {
                UpdateState = (UpdateState)Enum.ToObject(typeof(UpdateState), mCore.State);

                // Reaching ReadyToApply raises UpdateReady once per State notification; any other
                // state re-evaluates whether the recheck timer should run.
                if (mCore.LastError == null && mCore.State == ControllerUIState.ReadyToApply)
                {
                    handleUpdateReady();
                }
                else
                {
                    startRecheckTimerIfNeeded();
                }

                NoUpdateDisplayText = mCore.UpdateController.NoUpdateDisplayText;
                NoUpdateDisplayHtml = mCore.UpdateController.NoUpdateDisplayHtml;

                // Clears CurrentUpdate again here because the controller may still hold an update
                // when the state returns to ActionNeeded.
                if (mCore.State == ControllerUIState.ActionNeeded && mCore.UpdateController.CurrentUpdate != null)
                {
                    CurrentUpdate = null;
                }
            }

            if (e.PropertyName == "LastError")
            {
                Error = mCore.LastError;
            }

            updateToolTip();
        }

        private void handleUpdateReady()
        {
            OnUpdateReady();
        }

        /// <summary>
        /// Recomputes percentage, indeterminate flag and remaining time from the byte counts;
        /// EstimatedDownloadTimeRemaining changes only when a positive transfer rate is measured.
        /// </summary>
        private void updateDownloadProperties()
        {
            double percentCompleted = 0;

            if (mCore.CurrentUpdate != null && mCore.TotalBytes > 0)
            {
                // For example 512 of 2048 bytes gives 25; 1 of 3 gives 33.33 after rounding to two
                // decimals.
                percentCompleted = Math.Round(((double)BytesDownloaded / mCore.TotalBytes) * 100, 2);
            }

            PercentDownloaded = percentCompleted;

            DownloadProgressIsNondeterministic = BytesDownloaded == 0;

            // The first sample after entering Downloading becomes the baseline, so bytes present
            // before that point don't inflate the rate.
            if (mResetDownloadInitiatedTime)
            {
                mDownloadInitiatedTime = DateTime.Now;
                mDownloadInitialBytes = BytesDownloaded;
                mResetDownloadInitiatedTime = false;
            }

            double bytesPerSecond = 0;
            TimeSpan elapsed = (DateTime.Now - mDownloadInitiatedTime);

            if (elapsed.TotalSeconds > 0)
            {
                // For example a baseline of 1000 bytes and 51000 bytes ten seconds later gives
                // 5000 bytes per second.
                bytesPerSecond = (BytesDownloaded - mDownloadInitialBytes) / elapsed.TotalSeconds;
            }

            if (bytesPerSecond > 0)
            {
                long bytesLeft = (mCore.TotalBytes - BytesDownloaded);
                // Continuing the example, with 101000 total bytes there are 50000 left, giving an
                // estimate of 10 seconds; Convert.ToInt32 rounds to the nearest whole second.
                int estimatedRemainingSeconds =
                    Convert.ToInt32(bytesLeft / bytesPerSecond);
                EstimatedDownloadTimeRemaining = new TimeSpan(0, 0, estimatedRemainingSeconds);
            }
        }

        /// <summary>
        /// Baseline for the rate estimate: the flag is set by UpdateStateChanged and consumed by
        /// updateDownloadProperties together with the time and byte count taken then.
        /// </summary>
        private bool mResetDownloadInitiatedTime;
        private DateTime mDownloadInitiatedTime;
        private long mDownloadInitialBytes;

        /// <summary>
        /// Starts the first check automatically when initialization has finished, outside the
        /// designer, with AutoStart on, an idle controller with no current update and a visible
        /// control; mAutoStarted keeps it to once.
        /// </summary>
        private void checkAutoStart()
        {
            if (
                (!mIsInitializing) &&
                (!DesignerProperties.GetIsInDesignMode(this)) &&
                (AutoStart) &&
                (UpdateController != null) &&
                (UpdateController.CurrentUpdate == null) &&
                (UpdateController.CurrentAction == ControllerAction.None) &&
                (Visibility == Visibility.Visible) &&
                (!mAutoStarted)
                )
            {
                mAutoStarted = true;
                ((IUpdateControl)this).BeginCheck();
            }
        }

        /// <summary>
        /// Starts an update check.
        /// </summary>
        /// <remarks>
        /// This method is primarily intended to be used when the UpdateDisplay is parented in a hidden
        /// for which delayed instantiation is needed.  Typically this method would be called when the
        /// form that contains the UpdateDisplay is shown.
        /// </remarks>
        public void StartUpdateCheck()
        {
            ((IUpdateControl)this).BeginCheck();
        }

        /// <summary>
        /// Raised before XAML properties are applied; setting the flag here keeps their change
        /// callbacks from starting the recheck timer.
        /// </summary>
        public override void BeginInit()
        {
            base.BeginInit();
            mIsInitializing = true;
        }

        /// <summary>
        /// The flag is cleared before the tooltip and auto-start run, because checkAutoStart
        /// refuses to act while it is set.
        /// </summary>
        public override void EndInit()
        {
            mIsInitializing = false;
            updateToolTip();
            checkAutoStart();
            base.EndInit();
        }
        /// <summary>
        /// Each template part is optional; a missing or wrongly typed part is skipped and that
        /// interaction simply isn't available.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            mClickButton = Template.FindName("PART_ClickButton", this) as Button;
            if (mClickButton != null)
            {
                mClickButton.Click += new RoutedEventHandler(mClickButton_Click);
            }

            mCloseButton = Template.FindName("PART_CloseButton", this) as Button;
            if (mCloseButton != null)
            {
                mCloseButton.Click += new RoutedEventHandler(mCloseButton_Click);
            }

            mDetailsActionButton = Template.FindName("PART_DetailsActionButton", this) as Button;
            if (mDetailsActionButton != null)
            {
                mDetailsActionButton.Click += new RoutedEventHandler(DetailsActionButton_Click);
            }

            mContextMenuActionMenuItem = Template.FindName("PART_ContextMenuAction", this) as MenuItem;
            if (mContextMenuActionMenuItem != null)
            {
                // The context menu action shares the details button handler, so both always
                // perform the same state-dependent action.
                mContextMenuActionMenuItem.Click += new RoutedEventHandler(DetailsActionButton_Click);
            }

            mContextMenuOpenDetailsMenuItem = Template.FindName("PART_ContextMenuOpenDetails", this) as MenuItem;
            if (mContextMenuOpenDetailsMenuItem != null)
            {
                mContextMenuOpenDetailsMenuItem.Click += new RoutedEventHandler(mContextMenuOpenDetailsMenuItem_Click);
            }
        }

        private void mContextMenuOpenDetailsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ((IUpdateControl)this).ShowDetailsForm();
        }

        /// <summary>
        /// Without an error, Idle and NoUpdateAvailable start a check, Checking and Downloading
        /// cancel, ReadyToApply applies, and other states do nothing; with an error, every state
        /// except Updating starts a new check.
        /// </summary>
        internal void DetailsActionButton_Click(object sender, RoutedEventArgs e)
        {
            if (Error == null)
            {
                switch (UpdateState)
                {
                    case UpdateState.Idle:
                        ((IUpdateControl)this).BeginCheck();
                        break;
                    case UpdateState.NoUpdateAvailable:
                        ((IUpdateControl)this).BeginCheck();
                        break;
                    case UpdateState.Checking:
                        ((IUpdateControl)this).CancelOperation();
                        break;
                    case UpdateState.Downloading:
                        ((IUpdateControl)this).CancelOperation();
                        break;
                    case UpdateState.ReadyToApply:
                        ((IUpdateControl)this).ApplyUpdate();
                        break;
                    default:
                        break;
                }
            }
            else
            {
                if (UpdateState != UpdateState.Updating)
                {
                    ((IUpdateControl)this).BeginCheck();
                }
            }
        }

        private void mCloseButton_Click(object sender, RoutedEventArgs e)
        {
            IsDetailsOpen = false;
        }

        /// <summary>
        /// Counts as activity, then follows ClickAction using the same conditions as the tooltip
        /// hints in updateToolTip.
        /// </summary>
        private void mClickButton_Click(object sender, RoutedEventArgs e)
        {
            refreshInactivity();

            if (ClickAction == UpdateControlClickAction.CheckOrApply)
            {
                // Check if it's possible to click the button to apply the update or
                // enable a recheck of the update.
                if (mCore.UpdateController != null && !mCore.UpdateController.IsBusy)
                {
                    if (mCore.State == ControllerUIState.Standby)
                    {
                        ((IUpdateControl)this).BeginCheck();
                    }
                    else if (mCore.State == ControllerUIState.ReadyToApply)
                    {
                        ((IUpdateControl)this).ApplyUpdate();
                    }
                    else if (mCore.LastError != null)
                    {
                        ((IUpdateControl)this).BeginCheck();
                    }
                }
            }
            else if (ClickAction == UpdateControlClickAction.ShowForm)
            {
                ((IUpdateControl)this).ShowDetailsForm();
            }
        }
        #endregion Internal Methods

        #region IUpdateControl Members

        /// <summary>
        /// The explicit interface member throws NotSupportedException; the public ApplicationName
        /// dependency property is what this control exposes instead.
        /// </summary>
        string IUpdateControl.ApplicationName
        {
            get { throw new NotSupportedException(); }
        }

        event EventHandler IUpdateControl.ApplicationNameChanged
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Applies only a downloaded current update on an idle, undisposed controller; otherwise
        /// the call is silently a no-op.
        /// </summary>
        void IUpdateControl.ApplyUpdate()
        {
            if (UpdateController != null && UpdateController.CurrentUpdate != null &&
                UpdateController.CurrentUpdate.IsDownloaded &&
                UpdateController.CurrentAction == ControllerAction.None && !UpdateController.IsDisposed)
            {
                IDictionary sharedProps = InitialSharedProperties;
                // An empty dictionary is passed as null, so the controller receives shared
                // properties only when some were added.
                if (sharedProps != null && sharedProps.Count == 0)
                {
                    sharedProps = null;
                }

                try
                {
                    // The four exception types below are caught with no further action; any other
                    // exception propagates to the caller.
                    UpdateController.ApplyUpdateInternal(ApplyUpdateOptions, sharedProps, true);
                }
                catch (InvalidOperationException)
                {
                }
                catch (InstanceShutdownException)
                {
                }
                catch (ValidationException)
                {
                }
                catch (UpdateException)
                {
                }
            }
        }

        /// <summary>
        /// Guards against starting a second action or using a disposed controller, then leaves the
        /// check itself to the core.
        /// </summary>
        void IUpdateControl.BeginCheck()
        {
            if (UpdateController != null && UpdateController.CurrentAction == ControllerAction.None && !UpdateController.IsDisposed)
            {
                mCore.StartCheck();
            }
        }

        void IUpdateControl.CancelOperation()
        {
            // Cancels only while the controller reports it is busy; otherwise nothing happens.
            if (UpdateController != null && UpdateController.IsBusy)
            {
                UpdateController.CancelAsync();
            }
        }

        /// <summary>
        /// Opening the details view is expressed purely through IsDetailsOpen; mCloseButton_Click
        /// clears the same property to close it.
        /// </summary>
        void IUpdateControl.ShowDetailsForm()
        {
            IsDetailsOpen = true;
        }

        #endregion IUpdateControl Members

        #endregion Members
    }
}
