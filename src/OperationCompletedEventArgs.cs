/*
 * Event data carrying the IAsyncResult of a finished asynchronous operation, set at construction
 * and replaceable through the AsyncResult property.
 */
using System;
namespace PelteLio
{
    class OperationCompletedEventArgs : EventArgs
    {
        private IAsyncResult asyncResult;
        public IAsyncResult AsyncResult
        {
            get { return asyncResult; }
            set { asyncResult = value; }
        }

        public OperationCompletedEventArgs(IAsyncResult asyncResult)
            : base()
        {
            this.asyncResult = asyncResult;
        }
    }
}
