/*
 * Lets a parser read its input one character at a time and write output characters.
 */
namespace VcLicenseManager
{
	internal interface IParseHost
	{
		bool HasEnded { get; }

		char Current { get; }

		bool MoveNext();

		void Output(char c);
	}
}
