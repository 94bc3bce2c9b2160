using System.Collections;

namespace Ralbevio.LannoRex.Update.Engine.Conditionals
{
	/// <summary>
	/// The shared properties a condition is evaluated against. A property that is not set reads as null.
	/// </summary>
	public class EvaluationContext
	{
		private readonly IDictionary mSharedProperties;

		public EvaluationContext(IDictionary sharedProperties)
		{
			mSharedProperties = sharedProperties;
		}

		internal object GetSharedProperty(string name)
		{
			return (mSharedProperties != null && mSharedProperties.Contains(name)) ? mSharedProperties[name] : null;
		}
	}
}
