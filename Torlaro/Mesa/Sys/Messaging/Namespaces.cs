// Namespaces that the import wizard's files import but whose types stand elsewhere (under namespace Mesa).
namespace Mesa.Sys.Messaging { }
namespace Mesa.ApiUi { }
namespace Mesa.Ui { }
