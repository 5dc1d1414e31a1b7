namespace VcLicenseServerModule
{
    /// <summary>
    /// A license code from a license file, to be added to the licensor, with the product key it
    /// belongs to.
    /// </summary>
    internal class CodeEntry
    {
        public CodeEntry( string code, string productKeyCode, CodeType codeType )
        {
            Code = code;
            ProductKeyCode = productKeyCode;
            CodeType = codeType;
        }

        public string Code { get; private set; }

        public string ProductKeyCode { get; private set; }

        public CodeType CodeType { get; private set; }
    }
}
