using System;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Fax.XamlTools;

namespace RFViewer.Models
{
    /// <summary>
    /// Model of the <see cref="ProgressWindow"/>: runs <see cref="Work"/>, which reports its progress as
    /// text. A failure is kept, so the window still closes, and is rethrown by <see cref="ThrowIfFailed"/>.
    /// </summary>
    public class ProgressModel : ModelBase
    {
        private string message;
        private ExceptionDispatchInfo failure;

        public Func<Action<string>, Task> Work { get; set; }

        public string Message
        {
            get { return message; }
            private set { message = value; DoPropertyChanged(() => Message); }
        }

        public async Task DoWork()
        {
            try
            {
                await Work(text => Message = text);
            }
            catch (Exception ex)
            {
                failure = ExceptionDispatchInfo.Capture(ex);
            }
        }

        public void ThrowIfFailed()
        {
            failure?.Throw();
        }
    }
}
