// PrideNix's title lists name these namespaces in usings and take nothing from them; a namespace
// exists for a using only while it holds a type.
namespace ZuUtils { public static class NamespaceHolder { } }
namespace ZuiX3D { public static class NamespaceHolder { } }
