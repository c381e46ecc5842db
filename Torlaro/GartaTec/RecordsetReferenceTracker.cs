using System;
using System.Collections.Generic;

namespace GartaTec
{
    /// <summary>
    /// Counts the users of each server result set (grids, reports, exports), so that a result set
    /// is cleared on the server only when its last user closes it.
    /// </summary>
    public class RecordsetReferenceTracker
    {
        private static readonly RecordsetReferenceTracker _tracker = new RecordsetReferenceTracker();
        private readonly Dictionary<Guid, int> _counts = new Dictionary<Guid, int>();

        public static RecordsetReferenceTracker Tracker {
            get { return _tracker; }
        }

        /// <summary>
        /// Adds a user of the result set and returns its count of users.
        /// </summary>
        public int Increment(Guid resultsetID) {
            if (resultsetID == Guid.Empty)
                return 0;
            lock (_counts) {
                int count;
                _counts.TryGetValue(resultsetID, out count);
                _counts[resultsetID] = ++count;
                return count;
            }
        }

        /// <summary>
        /// Removes a user of the result set and returns the users left; 0 means it may be cleared.
        /// </summary>
        public int Decrement(Guid resultsetID) {
            if (resultsetID == Guid.Empty)
                return 0;
            lock (_counts) {
                int count;
                if (!_counts.TryGetValue(resultsetID, out count) || count <= 1) {
                    _counts.Remove(resultsetID);
                    return 0;
                }
                _counts[resultsetID] = --count;
                return count;
            }
        }

        /// <summary>
        /// The users of the result set.
        /// </summary>
        public int Count(Guid resultsetID) {
            lock (_counts) {
                int count;
                return _counts.TryGetValue(resultsetID, out count) ? count : 0;
            }
        }
    }
}
