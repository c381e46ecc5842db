using System;
using System.Collections.Generic;
using MesaUtilities;

namespace Mesa
{
    /// <summary>
    /// Data of a security notice (MAWT_Notify_Security): the objects whose owner or access level was
    /// set, with the new values. As in a security save, Guid.Empty and AccessLevel.NotSet mean that
    /// the owner or the access level was left as it was.
    /// </summary>
    public class SecurityChange
    {
        private readonly List<Guid> _objectIds;

        public SecurityChange(IEnumerable<Guid> objectIds, Guid newOwner, AccessLevel newAccessLevel)
        {
            _objectIds = new List<Guid>(objectIds ?? new Guid[0]);
            NewOwner = newOwner;
            NewAccessLevel = newAccessLevel;
        }

        public Guid NewOwner { get; private set; }

        public AccessLevel NewAccessLevel { get; private set; }

        public bool OwnerChanged
        {
            get { return NewOwner != Guid.Empty; }
        }

        public bool AccessChanged
        {
            get { return NewAccessLevel != AccessLevel.NotSet; }
        }

        /// <summary>
        /// True when the object is one of the changed objects and its owner or access level was set.
        /// </summary>
        public bool HasChanged(Guid objectId)
        {
            return (OwnerChanged || AccessChanged) && _objectIds.Contains(objectId);
        }
    }
}
