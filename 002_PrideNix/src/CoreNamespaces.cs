// The core's sub-namespaces that MainWindow.xaml.cs names in its usings. The core keeps those
// types directly in ZuiOSLib, and an empty namespace is known only inside its own assembly,
// so they are declared here.
namespace ZuiOSLib.Enums { }
namespace ZuiOSLib.Project.Structure.Enums { }
namespace ZuiOSLib.Project.Structure.Objects { }
namespace ZuVC { }
