// Stands in for CSLA .NET's Csla.Validation namespace as 012 uses it: rule methods
// (RuleHandler) with their arguments (RuleArgs), the rules of one object (ValidationRules) and
// the rules that are broken now (BrokenRule, BrokenRulesCollection).
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Csla.Validation
{
	/// <summary>
	/// A rule: returns false when broken, with the reason in <see cref="RuleArgs.Description"/>.
	/// </summary>
	public delegate bool RuleHandler(object target, RuleArgs e);

	[Serializable]
	public class RuleArgs
	{
		private readonly string mPropertyName;

		public RuleArgs(string propertyName)
		{
			mPropertyName = propertyName;
		}

		public string PropertyName
		{
			get { return mPropertyName; }
		}

		public string Description { get; set; }

		/// <summary>
		/// Part of the rule's name, so two rules of one method on one property differ only when
		/// their arguments' texts differ.
		/// </summary>
		public override string ToString()
		{
			return mPropertyName;
		}
	}

	[Serializable]
	public class BrokenRule
	{
		internal BrokenRule(string ruleName, string property, string description)
		{
			RuleName = ruleName;
			Property = property;
			Description = description;
		}

		public string RuleName { get; private set; }

		public string Property { get; private set; }

		public string Description { get; private set; }
	}

	/// <summary>
	/// The broken rules; ListChanged tells when one is broken, mended or changes its description.
	/// </summary>
	[Serializable]
	public class BrokenRulesCollection : BindingList<BrokenRule>
	{
		internal void Assert(string ruleName, string property, string description, bool isBroken)
		{
			int index = 0;
			while (index < Count && this[index].RuleName != ruleName)
				index++;
			if (!isBroken)
			{
				if (index < Count)
					RemoveItem(index);
			}
			else if (index == Count)
				InsertItem(index, new BrokenRule(ruleName, property, description));
			else if (this[index].Description != description)
				SetItem(index, new BrokenRule(ruleName, property, description));
		}
	}

	/// <summary>
	/// The rules of one object, each checked against that object.
	/// </summary>
	public class ValidationRules
	{
		private readonly object mTarget;
		private readonly List<KeyValuePair<RuleHandler, RuleArgs>> mRules = new List<KeyValuePair<RuleHandler, RuleArgs>>();
		private readonly BrokenRulesCollection mBrokenRules = new BrokenRulesCollection();

		internal ValidationRules(object target)
		{
			mTarget = target;
		}

		internal BrokenRulesCollection BrokenRules
		{
			get { return mBrokenRules; }
		}

		public void AddRule(RuleHandler handler, string propertyName)
		{
			AddRule(handler, new RuleArgs(propertyName));
		}

		public void AddRule(RuleHandler handler, RuleArgs args)
		{
			mRules.Add(new KeyValuePair<RuleHandler, RuleArgs>(handler, args));
		}

		public void CheckRules()
		{
			CheckRules(null);
		}

		/// <summary>
		/// Checks the rules of one property, or of all properties when it is null.
		/// </summary>
		public void CheckRules(string propertyName)
		{
			foreach (KeyValuePair<RuleHandler, RuleArgs> rule in mRules)
			{
				RuleArgs args = rule.Value;
				if (propertyName != null && args.PropertyName != propertyName)
					continue;
				bool isBroken = !rule.Key(mTarget, args);
				mBrokenRules.Assert(rule.Key.Method.Name + "/" + args, args.PropertyName, args.Description, isBroken);
			}
		}
	}
}
