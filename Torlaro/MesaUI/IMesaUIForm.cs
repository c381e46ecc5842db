namespace MesaUI
{
    /// <summary>
    /// Marks the window that shows one record through a plugin view (Mesa.MesaUIForm).
    /// </summary>
    public interface IMesaUIForm
    {
    }
}
