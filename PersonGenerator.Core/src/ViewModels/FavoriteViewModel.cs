/*
 * Runs the favorites screen. The saved favorites are loaded into allResults, and Results is the
 * list the view shows; FilterResults rebuilds Results from allResults using the stored gender
 * filter, and SortResults then reorders it by the stored sort type. Messenger subscriptions made
 * in ViewCreated keep both lists in step with adds and deletes, and ViewDestroy drops them.
 * Actions that change data or settings record their step in selectedProcess and pass through
 * TryShowAd, and ContinueCommand later carries out that step.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PersonGenerator.Core.Models;

namespace PersonGenerator.Core.ViewModels;

public class FavoriteViewModel : BaseViewModel
{
    private readonly IRepository<FavoriteEntity> _favoriteRepository;

    private string selectedProcess;

    /// <summary>
    /// The tokens are kept in fields because an MvvmCross messenger subscription lives only while
    /// its token is referenced; ViewDestroy hands them back to Unsubscribe.
    /// </summary>
    private MvxSubscriptionToken addFavoriteMessageToken;
    private MvxSubscriptionToken deleteFavoriteMessageToken;
    private FavoriteModel selectedPerson;
    /// <summary>
    /// The last favorite removed through DeleteItemMessage, kept so the RestoreRemovedItem step can
    /// insert the same entity again.
    /// </summary>
    private FavoriteModel deletedItem;
    public EventHandler<StringEventArgs> DeleteItemEvent { get; set; }
    private MvxSubscriptionToken deleteItemMessageToken;

    private List<FavoriteModel> allResults;
    private List<RadioModel> sortTypeRadioModels;
    private List<CheckBoxModel> filterTypeCheckBoxModels;

    public FavoriteViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
    {
        _favoriteRepository = new Repository<FavoriteEntity>(Connection);
        RefreshPopupModels();
    }

    /// <summary>
    /// Rebuilds both popup models from the saved settings, so each popup opens with the stored
    /// choice marked. ContinueCommand casts each radio Value straight to SortType, so each number
    /// must equal that member's value; for example, 4 must be SortType.AgeAsc. Checkbox values 0
    /// and 1 are read back as male and female.
    /// </summary>
    private void RefreshPopupModels()
    {
        logger.LogTrace($"{TAG}.RefreshPopupModels");

        sortTypeRadioModels = new List<RadioModel>
        {
            new RadioModel("Name [A-Z]", 0, SettingsService.SelectedSortType == SortType.NameAsc),
            new RadioModel("Name [Z-A]", 1, SettingsService.SelectedSortType == SortType.NameDesc),
            new RadioModel("Country [A-Z]", 2, SettingsService.SelectedSortType == SortType.CountryAsc),
            new RadioModel("Country [Z-A]", 3, SettingsService.SelectedSortType == SortType.CountryDesc),
            new RadioModel("Age [↑]", 4, SettingsService.SelectedSortType == SortType.AgeAsc),
            new RadioModel("Age [↓]", 5, SettingsService.SelectedSortType == SortType.AgeDesc)
        };

        filterTypeCheckBoxModels = new List<CheckBoxModel>
        {
            new CheckBoxModel("Male", 0, SettingsService.SelectedFilterType.IsMaleSelected),
            new CheckBoxModel("Female", 1, SettingsService.SelectedFilterType.IsFemaleSelected)
        };
    }

    public override void ViewCreated()
    {
        base.ViewCreated();

        // Deletes from the repository first, then drops the item from allResults, raises
        // DeleteItemEvent with its full name and publishes UpdateFavoriteMessage with the id;
        // FilterResults and SortResults then rebuild the shown list.
        deleteItemMessageToken = messenger.Subscribe<DeleteItemMessage>(async (message) =>
        {
            logger.LogTrace($"{TAG}.DeleteItemMessage");

            // The item is found in Results, the shown list, and that same object is then removed
            // from allResults.
            deletedItem = Results.FirstOrDefault(x => x.Id == message.Id);

            await _favoriteRepository.Delete(deletedItem.Entity);

            allResults.Remove(deletedItem);
            Results = new MvxObservableCollection<FavoriteModel>(allResults);
            IsNoAddedItems = !Results.Any();

            DeleteItemEvent?.Invoke(this, new StringEventArgs(deletedItem.Fullname));
            messenger.Publish(new UpdateFavoriteMessage(this, message.Id));

            FilterResults();
            SortResults();
        });

        // Filtering runs before sorting because FilterResults starts again from allResults and
        // would discard any earlier ordering.
        addFavoriteMessageToken = messenger.Subscribe<AddFavoriteMessage>(message =>
        {
            logger.LogTrace($"{TAG}.AddFavoriteMessage");

            allResults.Add(message.Model);
            Results = new MvxObservableCollection<FavoriteModel>(allResults);
            FilterResults();
            SortResults();
            IsNoAddedItems = !Results.Any();
        });

        deleteFavoriteMessageToken = messenger.Subscribe<DeleteFavoriteMessage>(message =>
        {
            logger.LogTrace($"{TAG}.DeleteFavoriteMessage");

            allResults.Remove(allResults.FirstOrDefault(x => x.Id == message.Id));
            Results = new MvxObservableCollection<FavoriteModel>(allResults);
            FilterResults();
            SortResults();
            IsNoAddedItems = !Results.Any();
        });

        InitData();
    }

    public override void ViewDestroy(bool viewFinishing = true)
    {
        messenger.Unsubscribe<DeleteItemMessage>(deleteItemMessageToken);
        messenger.Unsubscribe<AddFavoriteMessage>(addFavoriteMessageToken);
        messenger.Unsubscribe<DeleteFavoriteMessage>(deleteFavoriteMessageToken);

        base.ViewDestroy(viewFinishing);
    }

    public void ShowSortOptions()
    {
        logger.LogTrace($"{TAG}.ShowSortOptions");

        // The first callback records the sort step and runs it unless TryShowAd returns true.
        // Whenever the popup invokes the second callback, it rebuilds the models from settings and
        // discards any marks not yet saved by ContinueCommand.
        popupService.ShowRadioGroupPopup("Sort", sortTypeRadioModels, () =>
        {
            selectedProcess = "ShowSortOptions";

            if (!TryShowAd())
            {
                ContinueCommand.Execute();
            }
        },
        () => RefreshPopupModels());
    }

    public void ShowFilterOptions()
    {
        logger.LogTrace($"{TAG}.ShowFilterOptions");

        popupService.ShowCheckBoxPopup("Filter", filterTypeCheckBoxModels, () =>
        {
            selectedProcess = "ShowFilterOptions";

            if (!TryShowAd())
            {
                ContinueCommand.Execute();
            }
        },
        () => RefreshPopupModels());
    }

    /// <summary>
    /// When TryShowAd returns false, the step runs at once through ContinueCommand; otherwise it
    /// stays in selectedProcess until ContinueCommand is executed.
    /// </summary>
    public void RemoveAll()
    {
        logger.LogTrace($"{TAG}.RemoveAll");

        selectedProcess = "RemoveAll";

        if (!TryShowAd())
        {
            ContinueCommand.Execute();
        }
    }

    public void RestoreRemovedItem()
    {
        logger.LogTrace($"{TAG}.RestoreRemovedItem");

        selectedProcess = "RestoreRemovedItem";

        if (!TryShowAd())
        {
            ContinueCommand.Execute();
        }
    }

    /// <summary>
    /// Matches against allResults rather than Results, so the matches keep load order and ignore
    /// the gender filter, and a null or empty value shows all of allResults. Both sides pass
    /// through RemoveSpecialChars before Contains, which compares ordinally and case-sensitively.
    /// </summary>
    public void Search(string value)
    {
        logger.LogTrace($"{TAG}.Search", value);

        if (string.IsNullOrEmpty(value))
        {
            Results = new MvxObservableCollection<FavoriteModel>(allResults);
            return;
        }

        Results = new MvxObservableCollection<FavoriteModel>(allResults.Where(x => x.Fullname.RemoveSpecialChars().Contains(value.RemoveSpecialChars())));
    }

    /// <summary>
    /// Reorders whatever Results holds at the time, so it must run after FilterResults; an unlisted
    /// sort type leaves the order unchanged.
    /// </summary>
    private void SortResults()
    {
        logger.LogTrace($"{TAG}.SortResults");

        switch (SettingsService.SelectedSortType)
        {
            case SortType.NameAsc:
                Results = new MvxObservableCollection<FavoriteModel>(Results.OrderBy(x => x.Fullname));
                break;
            case SortType.NameDesc:
                Results = new MvxObservableCollection<FavoriteModel>(Results.OrderByDescending(x => x.Fullname));
                break;
            case SortType.CountryAsc:
                Results = new MvxObservableCollection<FavoriteModel>(Results.OrderBy(x => x.Person.Nat));
                break;
            case SortType.CountryDesc:
                Results = new MvxObservableCollection<FavoriteModel>(Results.OrderByDescending(x => x.Person.Nat));
                break;
            case SortType.AgeAsc:
                Results = new MvxObservableCollection<FavoriteModel>(Results.OrderBy(x => x.Person.Dob.Age));
                break;
            case SortType.AgeDesc:
                Results = new MvxObservableCollection<FavoriteModel>(Results.OrderByDescending(x => x.Person.Dob.Age));
                break;
            default:
                return;
        }
    }

    /// <summary>
    /// Starts from a fresh copy of allResults and removes the genders the filter leaves out,
    /// comparing in lower case. Example: favorites of gender Male, female and male with
    /// IsMaleSelected false leave only the female one. A gender other than these two is never
    /// removed.
    /// </summary>
    private void FilterResults()
    {
        logger.LogTrace($"{TAG}.FilterResults");

        Results = new MvxObservableCollection<FavoriteModel>();
        Results.AddRange(allResults);

        if (!SettingsService.SelectedFilterType.IsMaleSelected)
        {
            // ToList collects the matches first, because removing items while the lazy Where is
            // still enumerating Results would change the collection mid-enumeration.
            Results.RemoveItems(Results.Where(x => x.Person.Gender.ToLower() == "male").ToList());
        }

        if (!SettingsService.SelectedFilterType.IsFemaleSelected)
        {
            Results.RemoveItems(Results.Where(x => x.Person.Gender.ToLower() == "female").ToList());
        }

        IsNoAddedItems = !Results.Any();
    }

    /// <summary>
    /// Loads on a thread-pool task so the database read does not hold up ViewCreated; allResults is
    /// assigned only once the repository returns.
    /// </summary>
    private void InitData()
    {
        logger.LogTrace($"{TAG}.InitData");

        Task.Run(async () =>
        {
            allResults = (await _favoriteRepository.Get<FavoriteEntity>()).Select(x => new FavoriteModel(x)).ToList();
            Results = new MvxObservableCollection<FavoriteModel>(allResults);

            FilterResults();
            SortResults();

            IsNoAddedItems = !Results.Any();
        });
    }

    private IMvxCommand<FavoriteModel> _selectResult;
    /// <summary>
    /// Created once and then cached. It stores the tapped favorite for the SelectResult step, which
    /// navigates to the details screen with a PersonModel built from that favorite.
    /// </summary>
    public IMvxCommand<FavoriteModel> SelectResult => _selectResult ?? (_selectResult = new MvxCommand<FavoriteModel>((result) =>
    {
        logger.LogTrace($"{TAG}.SelectResult");

        selectedPerson = result;
        selectedProcess = "SelectResult";

        if (!TryShowAd())
        {
            ContinueCommand.Execute();
        }
    }));

    private IMvxAsyncCommand _continueCommand;
    /// <summary>
    /// Runs the step last recorded in selectedProcess. A null or unmatched value runs no case, and
    /// HideLoading is reached after every case, including the early break of a failed restore.
    /// </summary>
    public IMvxAsyncCommand ContinueCommand => _continueCommand ?? (_continueCommand = new MvxAsyncCommand(async () =>
    {
        logger.LogTrace($"{TAG}.ContinueCommand", selectedProcess);

        switch (selectedProcess)
        {
            case "SelectResult":
                await NavigationService.Navigate<PersonDetailsViewModel, PersonModel>(new PersonModel(selectedPerson));
                break;
            case "RemoveAll":
                // Every delete is awaited before the publish and Clear below.
                await Task.WhenAll(allResults.Select(x => _favoriteRepository.Delete(x.Entity)));
                // The ids are collected before Clear below, which empties the same list.
                messenger.Publish(new UpdateFavoriteMessage(this, allResults.Select(x => x.Id).ToList()));

                allResults.Clear();
                Results = new MvxObservableCollection<FavoriteModel>();
                IsNoAddedItems = !Results.Any();

                ShowToast("All items have been removed", false);
                break;
            case "RestoreRemovedItem":
                var result = await _favoriteRepository.Insert(deletedItem.Entity);

                // An Insert result of 0 is treated as nothing written, so both lists stay as they
                // are.
                if (result == 0)
                {
                    break;
                }

                allResults.Add(deletedItem);
                Results = new MvxObservableCollection<FavoriteModel>(allResults);
                FilterResults();
                SortResults();
                IsNoAddedItems = !Results.Any();

                messenger.Publish(new UpdateFavoriteMessage(this, deletedItem.Entity.Id, true));
                break;
            case "ShowSortOptions":
                // FirstOrDefault picks the radio marked as selected; its Value is cast to SortType
                // and saved before SortResults reads it back.
                SettingsService.SelectedSortType = (SortType)sortTypeRadioModels.FirstOrDefault(x => x.IsSelected).Value;
                SortResults();
                break;
            case "ShowFilterOptions":
                var filteredFilterTypeCheckBoxModels = filterTypeCheckBoxModels.Where(x => x.IsChecked);
                // The filter is read, changed and assigned back through the SettingsService
                // setter; a gender whose box is unchecked is turned off.
                var selectedFilterType = SettingsService.SelectedFilterType;
                selectedFilterType.IsMaleSelected = filteredFilterTypeCheckBoxModels.Any(x => x.Value == 0);
                selectedFilterType.IsFemaleSelected = filteredFilterTypeCheckBoxModels.Any(x => x.Value == 1);
                SettingsService.SelectedFilterType = selectedFilterType;

                FilterResults();
                SortResults();
                break;
        }

        loaderService.HideLoading();
    }));

    private MvxObservableCollection<FavoriteModel> _results;
    /// <summary>
    /// Each assignment raises a property change through SetProperty; FilterResults also edits the
    /// new collection in place after assigning it.
    /// </summary>
    public MvxObservableCollection<FavoriteModel> Results
    {
        get => _results;
        set => SetProperty(ref _results, value);
    }

    private bool _isNoAddedItems;
    public bool IsNoAddedItems
    {
        get => _isNoAddedItems;
        set => SetProperty(ref _isNoAddedItems, value);
    }
}
