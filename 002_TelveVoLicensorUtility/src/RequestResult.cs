namespace TelveVo.Licensor.Utility
{
    /// <summary>
    /// Contains result code and a message string received from license authenticator server.
    /// </summary>
    public class RequestResult
    {
        /// <summary>
        /// Coded result of the authentication request.
        /// </summary>
        public enum ResultType
        {
            /// <summary>
            /// The request was approved, and this is not a demo key/account.
            /// </summary>
            Yes = 0,
            /// <summary>
            /// The request is denied, not a license key in this database.
            /// </summary>
            What,
            /// <summary>
            /// Some other authentication server error.
            /// </summary>
            DontKnow,
            /// <summary>
            /// The given license key was used too many times.
            /// </summary>
            NoWay,
            /// <summary>
            /// The license is valid only in timed demo mode.
            /// </summary>
            NotNow,
            /// <summary>
            /// A timeout or counted demo key was already used once.
            /// </summary>
            NotAnymore,
            /// <summary>
            /// Some communication error, not authenticator server fault.
            /// </summary>
            Argh,
        }

        /// <summary>
        /// Enum members after Yes take 1 to 6 in declaration order. Reordering or inserting members
        /// changes those numbers.
        /// </summary>
        private ResultType type;
        private string result;

        /// <summary>
        /// Reads the result type code, or sets it.
        /// </summary>
        public ResultType Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        /// <summary>
        /// Reads the result message string, or sets it.
        /// </summary>
        public string Result
        {
            get { return this.result; }
            set { this.result = value; }
        }

        /// <summary>
        /// Initializes the request result and empty message.
        /// </summary>
        public RequestResult()
        {
            // The default is Argh, so a result that was never filled in reads as a failure, not as
            // approval.
            this.type = ResultType.Argh;
            this.result = "";
        }

        /// <summary>
        /// Initializes the result with given type and message.
        /// </summary>
        /// <param name="type">Result type code</param>
        /// <param name="result">Result message</param>
        public RequestResult(ResultType type, string result)
        {
            this.type = type;
            // The message is stored as given, null included.
            this.result = result;
        }
    }
}
