/*
 * Streams text to the license service in chunks: characters collect in a fixed buffer, and each
 * full buffer, plus any remainder at Flush or Dispose, goes out through PutRequest3 with the
 * computer ID, the current request ID and the offset of characters already sent. Each successful
 * reply supplies the request ID for the next chunk, chaining the pieces into one request. The
 * first failure sets Failed and an Error in "number: text" form, and later buffered text is
 * dropped instead of sent.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using VcLicenseServerData;
using VcLicenseServerModule.LicenseService2;

namespace VcLicenseServerModule
{
    class RequestWriter : System.IO.TextWriter
    {
        const int BufferSize = 2048;

        public string RequestId { get; private set; }

        private ClientServiceClient _client;
        private char[] _buffer;
        /// <summary>
        /// _writeCount is the number of characters waiting in _buffer; _sentCount is the offset of
        /// the next chunk within the whole text, growing by each chunk's length.
        /// </summary>
        private int _writeCount, _sentCount;
        private string _computerId;

        public bool Failed { get; private set; }
        public string Error { get; private set; }

        public RequestWriter(string computerId)
        {
            _client = null;
            _writeCount = _sentCount = 0;
            _buffer = new char[BufferSize];
            // The first chunk carries this empty request ID; each successful send replaces it.
            this.RequestId = "";
            _computerId = computerId;
        }

        public override Encoding Encoding
        {
            get { return Encoding.UTF8; }
        }

        public override async Task FlushAsync()
        {
            if (_writeCount > 0)
            {
                if (!this.Failed)
                {
                    if (_client == null)
                        _client = new ClientServiceClient();
                    // A full buffer is sent as is; a partial one is copied to an array of exactly
                    // _writeCount characters, so characters left over from an earlier chunk are
                    // not sent again.
                    var buf = _writeCount >= BufferSize ? _buffer : _buffer.Take(_writeCount).ToArray();
                    OperationResult result;
                    try
                    {
                        var response = await _client.PutRequest3Async(new PutRequest3Request(_computerId, RequestId, _sentCount, buf));
                        result = response.PutRequest3Result;
                        if (result != null && result.Type == Enum.OperationResultType.Success) {
                            this.RequestId = response.newRequestId;
                        } else {
                            this.Failed = true;
                            this.Error = result == null ? "5752: Server error occurred." : result.Message;
                        }
                    }
                    catch (Exception ex)
                    {
                        result = null;
                        this.Failed = true;
                        this.Error = "5751: Network error occurred: " + ex.Message;
                    }
                    // The offset advances even when this send failed; Failed then keeps every
                    // later chunk from being sent.
                    _sentCount += _writeCount;
                }
                // Reset even after a failure, so later writes fill an empty buffer that is
                // discarded at the next flush.
                _writeCount = 0;
            }
        }

        public override void Flush()
        {
            if (_writeCount > 0)
            {
                if (!Failed)
                {
                    if (_client == null)
                        _client = new ClientServiceClient();
                    var buf = _writeCount >= BufferSize ? _buffer : _buffer.Take(_writeCount).ToArray();
                    OperationResult result;
                    string newRequestId;
                    try
                    {
                        result = _client.PutRequest3(_computerId, RequestId, _sentCount, buf, out newRequestId);
                        // This error text is provisional: for a non-null result the check below
                        // replaces it with the service's own message, so only a null result keeps
                        // 5752.
                        if (result == null || result.Type != Enum.OperationResultType.Success) {
                            this.Failed = true;
                            this.Error = "5752: Server error occurred.";
                        }
                    }
                    catch (Exception ex)
                    {
                        result = null;
                        newRequestId = null;
                        this.Failed = true;
                        this.Error = "5751: Network error occurred: " + ex.Message;
                    }
                    if (result != null)
                    {
                        if (result.Type == Enum.OperationResultType.Success)
                            this.RequestId = newRequestId;
                        else
                        {
                            this.Failed = true;
                            this.Error = result.Message;
                        }
                    }
                    _sentCount += _writeCount;
                }
                _writeCount = 0;
            }
        }

        public override void Write(char value)
        {
            // The count reaches BufferSize only on this write and the flush then resets it to
            // zero, so the buffer never overflows; the 2048th character triggers the upload.
            _buffer[_writeCount++] = value;
            if (_writeCount >= BufferSize)
                Flush();
        }

        public override async Task WriteAsync(char value)
        {
            _buffer[_writeCount++] = value;
            if (_writeCount >= BufferSize)
                await FlushAsync();
        }

        protected override void Dispose(bool disposing)
        {
            // Sends any partial chunk still buffered before the client is closed; without it the
            // tail of the text would never reach the service.
            Flush();

            base.Dispose(disposing);

            if (_client != null)
            {
                // A channel that a failed send faulted can only be aborted.
                if (_client.State == CommunicationState.Faulted)
                    _client.Abort();
                else
                    _client.Close();
                _client = null;
            }
        }
    }
}
