/*
 * Fragment base that inflates its layout from the subclass's FragmentId through MvvmCross binding
 * inflation. It binds CheeseBind view fields after inflating and resets them when the view is
 * destroyed. The generic subclass adds a typed ViewModel.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using CheeseBind;
using Google.Android.Material.BottomNavigation;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;
using PersonGenerator.Core.ViewModels;
using PersonGenerator.Droid.Common;

namespace PersonGenerator.Droid.Views {
    public abstract class BaseFragment : MvxFragment
    {
        #region Public Properties

        protected abstract int FragmentId { get; }

        public BaseViewModel BaseViewModel => this.ViewModel as BaseViewModel;

        public ILogger logger => BaseViewModel?.logger;

        public string TAG => this.GetType().Name;

        #endregion

        #region public methods

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            // The base result is discarded. The returned view comes from BindingInflate with no
            // parent, so the layout's bindings apply to this fragment's view model.
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(FragmentId, null);
            Cheeseknife.Bind(this, view);
            return view;
        }

        public override void OnDestroyView() {
            base.OnDestroyView();

            // Reset runs after the base teardown, so the view fields bound on creation no longer
            // hold the destroyed views.
            Cheeseknife.Reset(this);
        }

        protected void OptimizeRecyclerView(RecyclerView recyclerView) {
            BaseViewModel.logger.LogTrace("OptimizeRecyclerView");

            recyclerView.HasFixedSize = true;
            recyclerView.SetItemViewCacheSize(20);
            recyclerView.SetLayoutManager(new SpeedyLinearLayoutManager(Activity, LinearLayoutManager.Vertical, false));
        }

        #endregion

    }

    public abstract class BaseFragment<TViewModel> : BaseFragment where TViewModel : class, IMvxViewModel {
        public new TViewModel ViewModel {
            get {
                // Hides the base property with a cast, so a view model of any other type throws
                // InvalidCastException here.
                return (TViewModel)base.ViewModel;
            }
            set {
                base.ViewModel = value;
            }
        }
    }
}
