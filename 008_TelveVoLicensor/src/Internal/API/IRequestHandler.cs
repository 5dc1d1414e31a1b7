namespace TelveVo.Licensor.Internal.API
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Defines operations to queue and run requests.
    /// </summary>
    internal interface IRequestHandler
    {
        /// <summary>
        /// Executes the provided request.
        /// </summary>
        /// <param name="request">Request.</param>
        void ExecuteRequest(IRequest request);

        /// <summary>
        /// Queues the provided request and may start running it automatically according to the
        /// implementation.
        /// </summary>
        /// <param name="request">Request.</param>
        /// <param name="scheduleExecution">
        /// Indicates that the queued request should be scheduled for execution if possible. If
        /// <paramref name="scheduleExecution"/> equals to <see langword="false"/> and the request
        /// is queued for asynchronous execution asynchronously, then the request must be manually
        /// scheduled for execution by calling <see cref="WaitForRequest"/> method.
        /// </param>
        void QueueRequest(IRequest request, [MarshalAs(UnmanagedType.U1)]bool scheduleExecution);

        /// <summary>
        /// Waits for the request to finish if the <see cref="IRequest"/> is currently scheduled
        /// for asynchronous execution, if it has not been scheduled for asynchronous execution,
        /// request is started and the method blocks until request finishes.
        /// </summary>
        /// <remarks>
        /// The method is primarily meant to be used to block until a request finishes. However, it
        /// can also be used to schedule request for asynchronous execution.
        /// </remarks>
        /// <param name="request">Request to wait.</param>
        void WaitForRequest(IRequest request);
    }
}
