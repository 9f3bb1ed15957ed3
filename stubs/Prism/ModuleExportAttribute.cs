// Stand-in for Prism 4's MEF module export (Microsoft.Practices.Prism.MefExtensions.Modularity):
// a MEF export whose contract is the module's own type.
using System;
using System.ComponentModel.Composition;

namespace Microsoft.Practices.Prism.MefExtensions.Modularity
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ModuleExportAttribute : ExportAttribute
    {
        public ModuleExportAttribute(Type moduleType)
            : base(moduleType)
        {
        }
    }
}
