namespace Domain.GalreTec
{
    /// <summary>Object type names as the billing messages show them.</summary>
    public static class RequestManagerNameExtensions
    {
        /// <summary>
        /// The singular name of an object type. With showBusinessStyleDesignationOverride false the
        /// plain type name is given, as the server names it.
        /// </summary>
        public static string GetObjectTypeName(this ICBRestRequestManager requestManager, int objectType, bool showBusinessStyleDesignationOverride)
        {
            return requestManager.GetObjectTypeName(objectType, false);
        }
    }
}
