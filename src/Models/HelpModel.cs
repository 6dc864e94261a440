/*
 * Holds the help area's state for binding: a collapse flag and a visibility string, each notifying
 * through MainWindowBase only when its value changes. HelpDataContext makes the area visible at
 * start.
 */
using IXTANEX.ViewModels;

namespace IXTANEX.Models
{
    /// <summary>
    /// The help area's state: ReducedEnable collapses it.
    /// </summary>
    public class HelpModel : MainWindowBase
    {
        private bool _ReducedEnable;

        public bool ReducedEnable
        {
            get { return _ReducedEnable; }
            set
            {
                if (_ReducedEnable != value)
                {
                    _ReducedEnable = value;
                    RaisePropertyChanged("ReducedEnable");
                }
            }
        }

        /// <summary>
        /// Nothing in this class keeps this string in step with ReducedEnable; each one is set on
        /// its own.
        /// </summary>
        private string _ViewVisibility;

        /// <summary>
        /// "Visible" or "Collapsed".
        /// </summary>
        public string ViewVisibility
        {
            get { return _ViewVisibility; }
            set
            {
                if (_ViewVisibility != value)
                {
                    _ViewVisibility = value;
                    RaisePropertyChanged("ViewVisibility");
                }
            }
        }

        public void HelpDataContext()
        {
            ViewVisibility = "Visible";
        }
    }
}
