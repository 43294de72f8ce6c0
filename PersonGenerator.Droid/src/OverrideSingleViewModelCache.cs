/*
 * Single-slot view model cache. Cache keeps one view model and writes a fresh GUID key into the
 * bundle, and GetAndClear returns that view model only when the bundle carries the latest key.
 */
using System;

using Android.OS;

using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace PersonGenerator.Droid {
    [Preserve(AllMembers = true)]
    public class OverrideSingleViewModelCache : IMvxSingleViewModelCache {
        private const string BundleCacheKey = "__mvxVMCacheKey";
        private string _currentCacheKey;

        #region IMvxSingleViewModelCache implementation

        private IMvxViewModel _viewModel;

        public void Cache(IMvxViewModel toCache, Bundle bundle) {
            if (toCache == null) {
                return;
            }

            _currentCacheKey = Guid.NewGuid().ToString();
            _viewModel = toCache;
            bundle.PutString(BundleCacheKey, _currentCacheKey);
        }

        public IMvxViewModel GetAndClear(Bundle bundle) {

            var viewModel = _viewModel;
            // The slot is emptied on every call, match or not, so a view model is handed out at
            // most once. Example: after Cache(A) then Cache(B), a bundle holding A's key gets
            // null, and B is dropped.
            _viewModel = null;

            var cacheKey = bundle?.GetString(BundleCacheKey, null);
            if (cacheKey != null && cacheKey == _currentCacheKey && viewModel != null) {
                return viewModel;
            }
            return null;
        }
        #endregion
    }
}
