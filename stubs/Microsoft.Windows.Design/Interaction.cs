// Stands in for Visual Studio's WPF designer interaction and model API
// (Microsoft.Windows.Design.Interaction, .Model, .Services): context menus, adorners, default
// initializers and the model items they work on, as plain objects.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Model;

namespace Microsoft.Windows.Design.Model
{
    /// <summary>
    /// An object on the design surface; here it wraps the object itself.
    /// </summary>
    public class ModelItem
    {
        readonly object mValue;

        public ModelItem(object value) { mValue = value; }

        public object GetCurrentValue() { return mValue; }

        public ModelPropertyCollection Properties { get { return new ModelPropertyCollection(mValue); } }

        public ModelEditingScope BeginEdit(string description) { return new ModelEditingScope(description); }
    }

    public class ModelPropertyCollection
    {
        readonly object mValue;

        internal ModelPropertyCollection(object value) { mValue = value; }

        public ModelProperty this[string name] { get { return new ModelProperty(mValue, name); } }
    }

    /// <summary>
    /// A property of a model item; here it sets the CLR property of the object.
    /// </summary>
    public class ModelProperty
    {
        readonly object mOwner;
        readonly string mName;

        internal ModelProperty(object owner, string name) { mOwner = owner; mName = name; }

        public object ComputedValue { get { return mOwner.GetType().GetProperty(mName).GetValue(mOwner, null); } }

        public void SetValue(object value) { mOwner.GetType().GetProperty(mName).SetValue(mOwner, value, null); }
    }

    public class ModelEditingScope : IDisposable
    {
        internal ModelEditingScope(string description) { Description = description; }

        public string Description { get; private set; }

        public void Complete() { }

        public void Dispose() { }
    }

    public abstract class DefaultInitializer : FeatureProvider
    {
        public virtual void InitializeDefaults(ModelItem item) { }
    }
}

namespace Microsoft.Windows.Design.Services
{
    /// <summary>The designer's service over the model (005 imports its namespace only).</summary>
    public abstract class ModelService
    {
    }
}

namespace Microsoft.Windows.Design.Interaction
{
    public class Selection
    {
        public Selection(ModelItem primarySelection) { PrimarySelection = primarySelection; }

        public ModelItem PrimarySelection { get; private set; }
    }

    public class MenuActionEventArgs : EventArgs
    {
        public MenuActionEventArgs(Selection selection) { Selection = selection; }

        public Selection Selection { get; private set; }
    }

    public abstract class MenuBase
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }
    }

    public class MenuAction : MenuBase
    {
        public MenuAction(string displayName) { DisplayName = displayName; }

        public Uri ImageUri { get; set; }

        public event EventHandler<MenuActionEventArgs> Execute;

        /// <summary>What the designer does when the item is clicked.</summary>
        public void OnExecute(MenuActionEventArgs e)
        {
            if (Execute != null)
                Execute(this, e);
        }
    }

    public class MenuGroup : MenuBase
    {
        public MenuGroup(string groupName, string displayName) { Name = groupName; DisplayName = displayName; }

        public bool HasDropDown { get; set; }

        public Collection<MenuBase> Items { get; } = new Collection<MenuBase>();
    }

    public abstract class ContextMenuProvider : FeatureProvider
    {
        public Collection<MenuBase> Items { get; } = new Collection<MenuBase>();

        public event EventHandler<MenuActionEventArgs> UpdateItemStatus;

        /// <summary>What the designer does before it shows the menu.</summary>
        public void OnUpdateItemStatus(MenuActionEventArgs e)
        {
            if (UpdateItemStatus != null)
                UpdateItemStatus(this, e);
        }
    }

    public abstract class PrimarySelectionContextMenuProvider : ContextMenuProvider
    {
    }

    public abstract class AdornerProvider : FeatureProvider
    {
        public Collection<UIElement> Adorners { get; } = new Collection<UIElement>();

        /// <summary>Called when the adorned item is selected.</summary>
        protected virtual void Activate(ModelItem item) { }

        protected virtual void Deactivate() { }
    }

    public abstract class PrimarySelectionAdornerProvider : AdornerProvider
    {
    }

    public class AdornerPanel : Canvas
    {
    }
}
