/*
 * Runs license requests one at a time from a shared queue. QueueRequest adds a request and can
 * start a background task to drain the queue, and ExecuteRequest drains it on the calling thread.
 * ExecuteRequest and WaitForRequest close the request and rethrow any exception it recorded.
 * _queueLock protects the queue and the task field, while _executionLock keeps the background task
 * and ExecuteRequest callers from executing requests at the same time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor.Internal
{
    [Export(typeof(IRequestHandler))]
    internal class RequestHandler : IRequestHandler
    {
        public RequestHandler()
        {
            _queueLock = new object();
            _executionLock = new object();
            _requestQueue = new Queue<IRequest>();
            _requestHandlerTask = null;
        }

        /// <summary>
        /// The drain may also run other queued requests, or wait while the background task runs
        /// them, before this call returns.
        /// </summary>
        public virtual void ExecuteRequest(IRequest request)
        {
            QueueRequest(request, false);
            LicensorThreadProc(new I18n());

            Exception exception = request.GetException();
            request.Close();

            if (exception != null)
            {
                throw exception;
            }
        }

        public virtual void QueueRequest(IRequest request, bool scheduleExecution)
        {
            // A request can be queued only once; any request already queued or further along is
            // rejected.
            if (request.GetState() != RequestState.Created)
            {
                throw new InvalidOperationException();
            }

            lock (_queueLock)
            {
                _requestQueue.Enqueue(request);
                request.SetState(RequestState.Queued);

                // At most one background task exists; later calls rely on it until it finds the
                // queue empty and clears the field.
                if (scheduleExecution && (_requestHandlerTask == null))
                {
                    _requestHandlerTask = new Task(LicensorThreadProc, new I18n());
                    _requestHandlerTask.Start();
                }
            }
        }

        public virtual void WaitForRequest(IRequest request)
        {
            // Nothing here starts execution; the request runs only through a scheduled task or
            // another caller's drain.
            request.WaitForCompletion();

            Exception exception = request.GetException();
            request.Close();

            if (exception != null)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Applies the I18n locale on the running thread before any request executes.
        /// </summary>
        private void LicensorThreadProc(Object state)
        {
            IRequest request = null;
            ((I18n)state).SetLocale();

            lock (_executionLock)
            {
                for (;;)
                {
                    lock (_queueLock)
                    {
                        if (_requestQueue.Count == 0)
                        {
                            // Cleared together with the empty check inside _queueLock, so a
                            // request queued after this point starts a new task.
                            _requestHandlerTask = null;
                            break;
                        }

                        request = _requestQueue.Dequeue();
                        request.SetState(RequestState.Executing);
                    }

                    // Executed outside _queueLock so new requests can be queued while one runs.
                    request.Execute();
                }
            }
        }

        private object _queueLock;
        private object _executionLock;
        private Queue<IRequest> _requestQueue;
        private Task _requestHandlerTask;

    } // RequestHandler
}
