/*
 * A combined drop-down and text box that edits a RegistryKeyInfo. The drop-down picks the Hive
 * from eight wrapped values, and the text box is data-bound to KeyPath. Changes made in either
 * part raise RegistryKeyUpdated. Assigning RegistryKey removes the old binding before binding the
 * new key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    internal class RegistryKeyEditor : ComboTextBox
	{

        private RegistryKeyInfo mRegistryKey;

		public RegistryKeyEditor() : base()
		{
			// Subscribed before DataSource is set. Any selection change raised during construction
			// is ignored because no key is attached yet.
			ComboBox.SelectedValueChanged += new EventHandler(ComboBox_SelectedValueChanged);
			TextBox.GhostText = Properties.Resources.RegistryKeyEditor_EmptyKeyPathPrompt;
			ComboBox.Width = 170;

			// The hives are listed in this order in the drop-down. Each is wrapped so the combo
			// box can bind by property name.
			List<RegistryKeyBaseWrapper> list = new List<RegistryKeyBaseWrapper>();
            list.Add(new RegistryKeyBaseWrapper(RegistryKeyBase.ClassesRoot));
            list.Add(new RegistryKeyBaseWrapper(RegistryKeyBase.CurrentConfig));
            list.Add(new RegistryKeyBaseWrapper(RegistryKeyBase.CurrentUser));
            list.Add(new RegistryKeyBaseWrapper(RegistryKeyBase.CurrentUserMachineSoftware));
            list.Add(new RegistryKeyBaseWrapper(RegistryKeyBase.LocalMachine));
            list.Add(new RegistryKeyBaseWrapper(RegistryKeyBase.PerformanceData));
            list.Add(new RegistryKeyBaseWrapper(RegistryKeyBase.PerUserConfiguration));
            list.Add(new RegistryKeyBaseWrapper(RegistryKeyBase.Users));

			ComboBox.DataSource = list;
			// With ValueMember set to "Hive", SelectedValue is a RegistryKeyBase, which the
			// selection handler relies on when it casts.
			ComboBox.DisplayMember = "DisplayName";
			ComboBox.ValueMember = "Hive";
		}

		protected override void Dispose(bool disposing)
		{
			// Unbinding is needed only when a key is still attached.
			if (disposing && mRegistryKey != null)
			{
				unbind();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// The registry key to edit.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public RegistryKeyInfo RegistryKey
		{
			get { return mRegistryKey; }
			set
			{
				// Reassigning the same instance does nothing, which avoids adding a second "Text"
				// binding.
				if (value == mRegistryKey)
					return;
				if (mRegistryKey != null)
					unbind();

				mRegistryKey = value;

				if (mRegistryKey != null)
					bind();
			}
		}

        /// <summary>
        /// Raised when the value of the RegistryKey property has changed in response
        /// to a user action.
        /// </summary>
        public event EventHandler RegistryKeyUpdated
        {
            add { Events.AddHandler(RegistryKeyUpdatedEvent, value); }
            remove { Events.RemoveHandler(RegistryKeyUpdatedEvent, value); }
        }
        private static readonly object RegistryKeyUpdatedEvent = new object();

		private void bind()
		{
			Binding textBinding = new Binding("Text", mRegistryKey, "KeyPath",
				true, DataSourceUpdateMode.OnPropertyChanged);
			textBinding.BindingComplete += new BindingCompleteEventHandler(binding_BindingComplete);
			DataBindings.Add(textBinding);

			// Selects the drop-down entry whose Hive matches the key's hive.
			ComboBox.SelectedValue = mRegistryKey.Hive;
		}

		private void unbind()
		{
			// DataBindings["Text"] is looked up only when a binding exists.
			if (DataBindings.Count > 0)
			{
				Binding textBinding = DataBindings["Text"];
				textBinding.BindingComplete -= new BindingCompleteEventHandler(binding_BindingComplete);
				DataBindings.Remove(textBinding);
			}
		}

		void ComboBox_SelectedValueChanged(object sender, EventArgs e)
		{
			if (mRegistryKey != null)
			{
				// Writes the chosen hive straight into the shared RegistryKeyInfo, then notifies
				// listeners.
				mRegistryKey.Hive = (RegistryKeyBase)ComboBox.SelectedValue;
				OnRegistryKeyUpdated(EventArgs.Empty);
			}
		}

		void binding_BindingComplete(object sender, BindingCompleteEventArgs e)
		{
			// Fires only after the typed text has been written into KeyPath, not when the text box
			// is refreshed from the key.
			if (mRegistryKey != null && e.BindingCompleteContext == BindingCompleteContext.DataSourceUpdate)
			{
				OnRegistryKeyUpdated(EventArgs.Empty);
			}
		}

		protected virtual void OnRegistryKeyUpdated(EventArgs e)
		{
			// Handlers are stored in the component's Events list. The lookup yields null when none
			// are attached, so no event is raised.
			EventHandler handler = Events[RegistryKeyUpdatedEvent] as EventHandler;
			if (handler != null)
				handler(this, e);
		}

		[PreserveVisibleNames]
		private class RegistryKeyBaseWrapper
		{
			RegistryKeyBase mHive;

			public RegistryKeyBaseWrapper(RegistryKeyBase hive) : base()
			{
				mHive = hive;
			}

			public RegistryKeyBase Hive
			{
				get { return mHive; }
			}

			public string DisplayName
			{
				get { return UIUtility.GetEnumDisplayName(mHive); }
			}
		}
	}
}
