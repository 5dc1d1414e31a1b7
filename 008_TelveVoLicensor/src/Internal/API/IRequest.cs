namespace TelveVo.Licensor.Internal.API
{
    using System;

    /// <summary>
    /// A request moves through a fixed lifecycle. The caller sets its inputs, then calls Execute
    /// exactly once, then WaitForCompletion, then Close, which releases its resources. GetState and
    /// GetException report the outcome, and GetException is null before processing starts. SetError
    /// marks the request as failed, and after that the request is closed. Results should only be
    /// read after execution has finished.
    /// </summary>
    internal interface IRequest
    {
        /// <summary>
        /// Gets the request processing state.
        /// </summary>
        /// <returns>Request processing state.</returns>
        RequestState GetState();

        /// <summary>
        /// Gets the exception which, depending on the <see cref="RequestState"/>, may have been
        /// raised during the processing.
        /// </summary>
        /// <returns>Exception which resulted in a request error. Returns <see langword="null"/>
        /// if there was no exception during request processing, or, if processing has not begun
        /// yet.</returns>
        Exception GetException();

        /// <summary>
        /// Executes the request. Once execution has finished, the request is able to produce the
        /// results of the execution. Can be called only once.
        /// </summary>
        void Execute();

        /// <summary>
        /// Waits until the request is possible to be closed.
        /// </summary>
        void WaitForCompletion();

        /// <summary>
        /// Closes the request. The request related resources are released at this point.
        /// </summary>
        void Close();

        /// <summary>
        /// Sets the state of the request to <paramref name="state"/>.
        /// </summary>
        /// <param name="state">New request state.</param>
        void SetState(RequestState state);

        /// <summary>
        /// Sets the error state of the request. After the request error state has been called, it
        /// will be closed.
        /// </summary>
        /// <param name="exception">Exception which resulted in the failure of the request.</param>
        void SetError(Exception exception);
    }
}
