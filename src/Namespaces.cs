// Namespaces that the scripts import and that hold none of the types they use.
namespace TORVONO { }
namespace KHD { }
namespace DALRARIA.KH { }
