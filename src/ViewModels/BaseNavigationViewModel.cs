/*
 * Gives view models a navigation surface and a service client. The base class implements
 * INavigation by forwarding each call to the navigation of the application's current main page,
 * which it looks up afresh on every call. It also constructs its own MicroService for derived
 * classes to use.
 */
namespace Talnodex.Eta.ViewModels
{
    using Talnodex.Eta.Services;
    using MvvmHelpers;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    public abstract class BaseNavigationViewModel : BaseViewModel, INavigation
    {
        protected readonly IMicroService _microService;

        protected BaseNavigationViewModel()
        {
            // Each view model gets a separate MicroService, and with it a separate HttpClient.
            _microService = new MicroService();
        }

        /// <summary>
        /// Null while there is no current application or main page; the members below, other than
        /// InsertPageBefore, then skip the call.
        /// </summary>
        private INavigation _navigation => Application.Current?.MainPage?.Navigation;

        public void InsertPageBefore(Page page, Page before) => _navigation.InsertPageBefore(page, before);

        /// <summary>
        /// When navigation is null the pattern match fails and the result is a completed null page,
        /// so callers get null rather than an exception.
        /// </summary>
        public async Task<Page> PopAsync() => _navigation?.PopAsync() is Task<Page> t ? await t : await Task.FromResult<Page>(null);

        public async Task<Page> PopAsync(bool animated) => _navigation?.PopAsync(animated) is Task<Page> t ? await t : await Task.FromResult<Page>(null);

        public async Task<Page> PopModalAsync() => _navigation?.PopModalAsync() is Task<Page> t ? await t : await Task.FromResult<Page>(null);

        public async Task<Page> PopModalAsync(bool animated) => _navigation?.PopModalAsync(animated) is Task<Page> t ? await t : await Task.FromResult<Page>(null);

        public async Task PopToRootAsync()
        {
            // A null navigation leaves t unmatched, so the method completes without doing
            // anything.
            if (_navigation?.PopToRootAsync() is Task t)
                await t;
        }

        public async Task PopToRootAsync(bool animated)
        {
            if (_navigation?.PopToRootAsync(animated) is Task t)
                await t;
        }

        public async Task PushAsync(Page page)
        {
            if (_navigation?.PushAsync(page) is Task t)
                await t;
        }

        public async Task PushAsync(Page page, bool animated)
        {
            if (_navigation?.PushAsync(page, animated) is Task t)
                await t;
        }

        public async Task PushModalAsync(Page page)
        {
            if (_navigation?.PushModalAsync(page) is Task t)
                await t;
        }

        public async Task PushModalAsync(Page page, bool animated)
        {
            if (_navigation?.PushModalAsync(page, animated) is Task t)
                await t;
        }

        public void RemovePage(Page page) => _navigation?.RemovePage(page);

        /// <summary>
        /// Both stacks read as null when there is no main page.
        /// </summary>
        public IReadOnlyList<Page> ModalStack => _navigation?.ModalStack;

        public IReadOnlyList<Page> NavigationStack => _navigation?.NavigationStack;

        public bool IsInitialized { get; set; }
        public bool IsAddNewInitialized { get; set; }
        public bool IsLibraryInitialized { get; set; }
    }
}
