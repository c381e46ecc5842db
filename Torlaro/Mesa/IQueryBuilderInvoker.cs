/*
 * Defines one call that shows a dialog, given a MesaApiUi instance and an integer object type.
 */
namespace Mesa
{
	public interface IQueryBuilderInvoker
	{
		void ShowDialog(MesaApiUi mesaApiUI, int objectType);
	}
}
