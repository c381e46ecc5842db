using System;

namespace Mesa
{
    /// <summary>
    /// The signed-in user as the API knows it; cleared at log-out.
    /// </summary>
    public class MyInfo
    {
        public Guid UserId { get; set; }

        public void Clear()
        {
            UserId = Guid.Empty;
        }
    }
}
