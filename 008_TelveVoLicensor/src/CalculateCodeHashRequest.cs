/*
 * Computes a hash of a code string when run as a request. For InputFormat.Normal, the code is
 * first decoded by Licensor.DecodeLicenseString and the hash is taken of the value it returns.
 * Every other format hashes the code unchanged. Hash reads null until DoRequest has run.
 */
namespace TelveVo.Licensor
{
    internal class CalculateCodeHashRequest : Request
    {
        private string _code;
        private InputFormat _inputFormat;
        private string _hash;

        public CalculateCodeHashRequest(string code, InputFormat inputFormat)
        {
            bool constructed = false;
            try
            {
                this._code = code;
                this._inputFormat = inputFormat;
                this._hash = null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        public string Hash
        {
            get
            {
                return this._hash;
            }
        }

        protected override void DoRequest()
        {
            string hashInput;
            string licenseString = null;
            string numString = null;
            switch (this._inputFormat)
            {
                case InputFormat.Normal:
                    licenseString = null;
                    numString = null;
                    // The license string and number outputs of the decode are discarded; only the
                    // returned value reaches Request.CalculateHash.
                    hashInput = Licensor.DecodeLicenseString(this._code, out licenseString, out numString);
                    break;
                default:
                    hashInput = this._code;
                    break;
            }
            this._hash = Request.CalculateHash(hashInput);
        }
    }
}
