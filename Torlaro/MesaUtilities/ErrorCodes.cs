/*
 * Error codes with values set explicitly and out of order, for example NotLoggedIn is 111 while
 * InvalidLogin is 62.
 */
namespace MesaUtilities
{
       public enum ErrorCodes
       {
           Validation = 32,
           Security = 42,
           NotLoggedIn = 111,
           InvalidLogin = 62,
           LinkedInAccessTokenNeeded = 72,
           LinkedInThrottleLimit = 73,
           DoNotLog = 1234
       }
}
