/*
 * Empty public class with only a parameterless constructor and no state.
 */
namespace MesaAdmin {
    public class MesaAdminUi {
        public MesaAdminUi() {
        }
    }
}
