/*
 * Shows the generator tab's list and loads more people as the user scrolls. One
 * LinearLayoutManager is shared by the recycler view and a scroll listener, and the listener's
 * load-more event awaits GenerateResults. When the view model raises RefreshListener, the listener
 * is replaced with a new one. View model events are subscribed in OnCreate and released in
 * OnDestroy.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using CheeseBind;
using MvvmCross.DroidX.RecyclerView;
using PersonGenerator.Core.ViewModels;
using PersonGenerator.Droid.Listeners;
using System;

namespace PersonGenerator.Droid.Views
{
    [MvvmCross.Platforms.Android.Presenters.Attributes.MvxTabLayoutPresentation(TabLayoutResourceId = Resource.Id.tab_layout,
    ViewPagerResourceId = Resource.Id.view_pager,
    ActivityHostViewModelType = typeof(MainViewModel))]
    [MvvmCross.Platforms.Android.Presenters.Attributes.MvxTabLayoutPresentation(TabLayoutResourceId = Resource.Id.tab_layout,
    ViewPagerResourceId = Resource.Id.view_pager,
    FragmentHostViewType = typeof(MainActivity))]
    [Register("GeneratorFragment")]
    public class GeneratorFragment : BaseFragment<GeneratorViewModel>
    {
        [BindView(Resource.Id.recycler_view)]
        MvxRecyclerView recyclerView;
        /// <summary>
        /// Created in OnCreate and shared, so the scroll listener measures positions with the same
        /// manager the recycler view lays out with.
        /// </summary>
        private LinearLayoutManager layoutManager;
        private XamarinRecyclerViewOnScrollListener onScrollListener;

        protected override int FragmentId
        {
            get
            {
                return Resource.Layout.fragment_generator;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            layoutManager = new LinearLayoutManager(Activity);

            ViewModel.ShowAdEvent += ShowAdEvent_Handler;
            ViewModel.RefreshListener += RefreshListener_Handler;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            ((MainActivity)Activity).SetToolbar("Generator", false);
            OptimizeRecyclerView(recyclerView);
            // The listener is built before the layout manager is attached on the next line. Both
            // hold the same manager instance, so they stay in step.
            SetListener();
            recyclerView.SetLayoutManager(layoutManager);
        }

        public override void OnDestroy()
        {
            ViewModel.ShowAdEvent -= ShowAdEvent_Handler;
            ViewModel.RefreshListener -= RefreshListener_Handler;

            base.OnDestroy();
        }

        private void ShowAdEvent_Handler(object sender, EventArgs e)
        {
            Activity.RunOnUiThread(() =>
            {
                if (!MainApplication.InterstitialAdManager.ShowAdIfAvailable(new FullScreenContentCallback(ViewModel.ContinueCommand)))
                {
                    ViewModel.ContinueCommand.Execute();
                }
            });
        }

        /// <summary>
        /// Rebuilds the scroll listener whenever the view model signals a refresh, so the next
        /// load-more comes from a listener created after that refresh.
        /// </summary>
        private void RefreshListener_Handler(object sender, EventArgs e)
        {
            SetListener();
        }

        private void SetListener()
        {
            // The listener is swapped on the UI thread because RefreshListener may be raised from
            // elsewhere, and the recycler view must be changed on the UI thread.
            Activity.RunOnUiThread(() =>
            {
                onScrollListener = new XamarinRecyclerViewOnScrollListener(layoutManager);
                // The listener decides when LoadMoreEvent fires; this handler only awaits the next
                // batch from the view model.
                onScrollListener.LoadMoreEvent += async (s, e) =>
                {
                    await ViewModel.GenerateResults();
                };
                // Clearing first leaves exactly one scroll listener attached, so a single scroll
                // does not trigger GenerateResults once per old listener.
                recyclerView.ClearOnScrollListeners();
                recyclerView.AddOnScrollListener(onScrollListener);
            });
        }
    }
}
