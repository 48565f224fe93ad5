using System;
using System.ComponentModel.Composition;

namespace Fax.WorkerContract.Services
{
    /// <summary>
    /// This attribute is used to mark a class that implements <see cref="IWorkServiceFactory"/>
    /// so that it can be exported out of an assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ExportWorkServiceFactoryAttribute : InheritedExportAttribute
    {
        /// <summary>
        /// Exports the class and its subclasses as IWorkServiceFactory, so MEF discovers the
        /// subclasses.
        /// </summary>
        public ExportWorkServiceFactoryAttribute()
            : base(typeof(IWorkServiceFactory))
        {
        }
    }
}
