/*
 * Carries the outcome of a content download to event subscribers: a success flag, the content as
 * an untyped object and a failure reason, all set once in the constructor.
 */
using System;

namespace Certes.AuctionSearcher.Client.Net.eBay
{
    /// <summary>
    /// Used to pass results of a content download to subscribers of an event
    /// </summary>
    public class ContentRetrievalEventArgs : EventArgs
    {
        private readonly bool _retrievalSuccess;
        /// <summary>
        /// Typed as object, so subscribers cast it to whatever type the sender supplied.
        /// </summary>
        private readonly object _content;
        private readonly ContentRetrievalFailure _failureReason;

        /// <summary>
        /// Stored as given; nothing ties the failure reason or the content to the success flag.
        /// </summary>
        public ContentRetrievalEventArgs(bool retrievalSuccess, object content, ContentRetrievalFailure reason)
        {
            this._retrievalSuccess = retrievalSuccess;
            this._content = content;
            this._failureReason = reason;
        }

        #region Properties

        public object Content
        {
            get
            {
                return _content;
            }
        }

        public bool RetreivalSuccess
        {
            get
            {
                return _retrievalSuccess;
            }
        }

        public ContentRetrievalFailure FailureReason
        {
            get
            {
                return _failureReason;
            }
        }

        #endregion
    }
}
