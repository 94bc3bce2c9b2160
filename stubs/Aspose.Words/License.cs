// Stands in for Aspose.Words.License (the component's licence): without a valid key it refuses.
using System;
using System.IO;

namespace Aspose.Words
{
	public class License
	{
		public void SetLicense(Stream stream)
		{
			if (stream == null)
				throw new InvalidOperationException("Cannot find the license file.");
			throw new InvalidOperationException("The license is not valid for this product.");
		}
	}
}
