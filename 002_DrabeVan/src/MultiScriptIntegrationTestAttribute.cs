using System;

namespace DrabeVan
{
	/// <summary>
	/// Test notes on a behaviour built from several scripts: what the original behaviours do,
	/// what the integrated one does, and a test number.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class MultiScriptIntegrationTestAttribute : Attribute
	{
		public readonly string originalNotes;
		public readonly string integratedNotes;
		public readonly int testNumber;

		public MultiScriptIntegrationTestAttribute(string originalNotes, string integratedNotes, int testNumber)
		{
			this.originalNotes = originalNotes;
			this.integratedNotes = integratedNotes;
			this.testNumber = testNumber;
		}
	}
}
