/*
 * Immutable event data for one step of a batch: which command ran, how many commands the batch
 * holds and whether that command succeeded.
 */
using System;

namespace Certes.AuctionSearcher.Client.Data
{
    /// <summary>
    /// Event arguments for BatchCommand events fired by the BatchCommandManager class
    /// </summary>
    public class BatchCommandEventArgs : EventArgs
    {
        /// <summary>
        /// Readonly, so a handler sees the values exactly as the sender set them.
        /// </summary>
        private readonly int _commandNumber;
        private readonly int _totalCommands;
        private readonly bool _success;

        #region Properties
        public int CommandNumber
        {
            get
            {
                return _commandNumber;
            }
        }

        public int TotalCommands
        {
            get
            {
                return _totalCommands;
            }
        }

        public bool Success
        {
            get
            {
                return _success;
            }
        }
        #endregion

        /// <summary>
        /// All three values are stored unchecked; whether numbering starts at zero or one is up to
        /// the caller.
        /// </summary>
        public BatchCommandEventArgs(int commandNumber, int totalCommands, bool success)
        {
            this._commandNumber = commandNumber;
            this._totalCommands = totalCommands;
            this._success = success;
        }
    }
}
