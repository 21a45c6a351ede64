/*
 * Holds the button state a page exposes to binding, each setter raising PropertyChanged, and
 * builds the page's commands on the shared RootViewModel, which owns the page sequence and cancel
 * handling.
 */
using System.Windows.Input;
using Wix.Win8SetupBootstrapper.Helpers;

namespace Wix.Win8SetupBootstrapper.ViewModels
{
    /// <summary>
    /// A setup page: what its Next, Back and Cancel buttons show and do.
    /// </summary>
    public abstract class PageViewModelBase : ViewModelBase
    {
        /// <summary>
        /// All three start false, so a page's buttons stay disabled until its constructor or checks
        /// enable them, as UninstallPageViewModel does for Cancel and Next.
        /// </summary>
        private bool _canNext;
        private bool _canBack;
        private bool _canCancel;
        private string _nextButtonText;
        private bool _cancelButtonVisible = true;
        private bool _backButtonVisible = true;

        protected PageViewModelBase(RootViewModel rootViewModel) : base(rootViewModel.Bootstrapper)
        {
            RootViewModel = rootViewModel;
        }

        public RootViewModel RootViewModel { get; private set; }

        public virtual bool CanNext
        {
            get { return _canNext; }
            set { _canNext = value; OnPropertyChanged(nameof(CanNext)); }
        }

        public virtual bool CanBack
        {
            get { return _canBack; }
            set { _canBack = value; OnPropertyChanged(nameof(CanBack)); }
        }

        public virtual bool CanCancel
        {
            get { return _canCancel; }
            set { _canCancel = value; OnPropertyChanged(nameof(CanCancel)); }
        }

        public string NextButtonText
        {
            get { return _nextButtonText; }
            set { _nextButtonText = value; OnPropertyChanged(nameof(NextButtonText)); }
        }

        public bool CancelButtonVisible
        {
            get { return _cancelButtonVisible; }
            set { _cancelButtonVisible = value; OnPropertyChanged(nameof(CancelButtonVisible)); }
        }

        public bool BackButtonVisible
        {
            get { return _backButtonVisible; }
            set { _backButtonVisible = value; OnPropertyChanged(nameof(BackButtonVisible)); }
        }

        public virtual ICommand NextCommand
        {
            // A new command on each read; its guard reads CanNext when WPF requeries, so a changed
            // CanNext shows on the button after the next requery.
            get { return new RelayCommand(RootViewModel.SetNextPage, () => CanNext); }
        }

        public virtual ICommand CloseCommand
        {
            // Passes whether Burn is applying: during apply the click only flags the cancel for
            // Burn's next callback, otherwise it shuts the dispatcher down.
            get { return new RelayCommand(() => RootViewModel.RequestCancel(RootViewModel.IsApplying), () => true); }
        }
    }
}
