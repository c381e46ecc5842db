// Namespace the import wizard imports; its exception handling is Mesa.CustomExceptionHandler.
namespace Mesa.Framework.ExceptionHandling
{
}
