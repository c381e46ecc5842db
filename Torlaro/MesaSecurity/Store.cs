/*
 * Names a machine-wide or per-user store; zero has no member.
 */
using System.Security.Cryptography;

namespace MesaSecurity
{
   public enum Store
   {
      Machine = 1,
      User = 2
   }
}
