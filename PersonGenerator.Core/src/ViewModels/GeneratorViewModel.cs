/*
 * Fetches a batch of random people from the configured API, filtered by the chosen countries and
 * genders, and exposes them as a bindable list that may end with an ad entry. ViewCreated
 * subscribes to three messenger messages and starts the first load, and ViewDestroy unsubscribes
 * with the same tokens. SetData resets the list, checks the connection and settings, then runs
 * GenerateResults on a background task behind a loading indicator. Favorite toggles write to a
 * repository and publish messages so other views can follow. Selecting a person stores it for
 * ContinueCommand, which navigates to the details view.
 */
using Acr.UserDialogs;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using PersonGenerator.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace PersonGenerator.Core.ViewModels
{
    public class GeneratorViewModel : BaseViewModel
    {
        /// <summary>
        /// Number of people asked for per fetch, sent as the results query parameter.
        /// </summary>
        private const int PERSON_COUNT = 20;
        /// <summary>
        /// Written by SelectResult and read by ContinueCommand, so a selection must happen before
        /// ContinueCommand runs.
        /// </summary>
        private PersonModel selectedPerson;
        /// <summary>
        /// The tokens are kept so ViewDestroy can remove exactly the handlers that ViewCreated
        /// registered.
        /// </summary>
        private MvxSubscriptionToken? reloadGeneratorMessageToken;
        private MvxSubscriptionToken? initGeneratorMessageToken;
        private MvxSubscriptionToken? updateFavoriteMessageToken;
        private readonly IRepository<FavoriteEntity> _favoriteRepository;
        private IMvxAsyncCommand<PersonModel>? _addResultToFavorite;
        private IMvxCommand<PersonModel>? _selectResult;
        private IMvxAsyncCommand? _continueCommand;
        private IMvxAsyncCommand? _refreshCommand;
        private MvxObservableCollection<BasePersonModel> _results = null!;
        private bool _isBusy;

        
        public GeneratorViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService) 
        {
            // Built on the base class connection and used only by AddResultToFavorite.
            _favoriteRepository = new Repository<FavoriteEntity>(this.Connection);
        }

        public override void ViewCreated()
        {
            base.ViewCreated();
            // A reload always discards the current list and fetches a new batch.
            reloadGeneratorMessageToken = messenger.Subscribe<ReloadGeneratorMessage>((message) =>
            {
                logger.LogTrace(TAG + "." + nameof(ReloadGeneratorMessage));
                SetData();
            });
            initGeneratorMessageToken = messenger.Subscribe<InitGeneratorMessage>((message) =>
            {
                logger.LogTrace(TAG + "." + nameof(InitGeneratorMessage));
                // An init message loads only when the list is empty, so a generator that is
                // already filled keeps its people.
                if (!Results.Any())
                {
                    SetData();
                }
            });
            updateFavoriteMessageToken = messenger.Subscribe<UpdateFavoriteMessage>((message) =>
            {
                logger.LogTrace(TAG + "." + nameof(UpdateFavoriteMessage));
                // Each id updates the loaded person whose entity has that id. Ids with no match
                // are ignored, and AdModel entries fail the type test.
                message.Ids.ForEach(id =>
                {
                    PersonModel? p = this.Results.FirstOrDefault(x => x is PersonModel pm && pm.Entity?.Id == id) as PersonModel;
                    if (p != null)
                    {
                        p.IsFavorite = message.IsFavorite;
                    }
                });
            });

            SetData();
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            messenger.Unsubscribe<ReloadGeneratorMessage>(reloadGeneratorMessageToken);
            messenger.Unsubscribe<InitGeneratorMessage>(initGeneratorMessageToken);
            messenger.Unsubscribe<UpdateFavoriteMessage>(updateFavoriteMessageToken);
            base.ViewDestroy(viewFinishing);
        }

        private void SetData()
        {
            logger.LogTrace(TAG + "." + nameof(SetData));
            // The empty collection is assigned before the checks, so the list is empty whenever a
            // check fails. A fetch already in flight also sees a different instance and drops its
            // result.
            Results = new MvxObservableCollection<BasePersonModel>();

            // When offline, it returns silently with an empty list.
            if (!helperService.IsConnected)
            {
                return;
            }

            if (!SettingsService.CountryCodes.Any())
            {
                ShowToast("No country was chosen", false);
                return;
            }

            if (!SettingsService.SelectedGender.Any())
            {
                ShowToast("No gender was chosen", false);
                return;
            }

            // Fire-and-forget: SetData returns at once, GenerateResults handles its own errors,
            // and the loading handle is disposed when the fetch ends.
            _ = Task.Run(async () =>
            {
                using (loaderService.Loading("Loading data..."))
                {
                    await this.GenerateResults();
                }
            });
        }

        public async Task GenerateResults()
        {
            logger.LogTrace(TAG + "." + nameof(GenerateResults));
            try
            {
                // For example, codes GB and FR with gender Female give
                // base?nat=GB,FR&results=20&gender=female. Only the gender part is lowercased.
                var url = SettingsService.ApiUrl + "?nat=" + string.Join(",", SettingsService.CountryCodes) + "&results=" + PERSON_COUNT;
                url += "&gender=" + string.Join(",", SettingsService.SelectedGender).ToLower();
                
                // A reload that replaces Results while this fetch runs owns the list from then on.
                var results = this.Results;
                using var httpClient = new HttpClient();
                using var response = await httpClient.GetAsync(url);
                // A non-success status throws here and ends in the catch block below.
                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsStringAsync();
                if (results != this.Results)
                {
                    return;
                }

                // The new batch goes after whatever Results holds, which is normally empty because
                // SetData or RefreshCommand has just emptied it. A new collection is then assigned
                // as a single property change.
                var list = new List<BasePersonModel>(this.Results);
                var newList = new List<BasePersonModel>(JsonConvert.DeserializeObject<Response>(content)!.Results.Select(x => new PersonModel(x))); 
                if (!SettingsService.IsDisabledAds)
                {
                    // One AdModel follows each batch of 20 unless ads are disabled.
                    newList.Add(new AdModel());
                }
                list.AddRange(newList);
                Results = new MvxObservableCollection<BasePersonModel>(list);
            }
            catch (Exception ex)
            {
                // Network, status and parsing failures all log and show the same toast, and
                // Results keeps its earlier value.
                logger.LogError(ex, "");
                ShowToast("Internet connection error", false);
            }
        }

        public IMvxAsyncCommand<PersonModel> AddResultToFavorite
        {
            get
            {
                // Created on first access, and the same instance is returned afterwards.
                _addResultToFavorite = _addResultToFavorite ?? new MvxAsyncCommand<PersonModel>(
                    async (result) =>
                    {
                        logger.LogTrace(TAG + "." + nameof(AddResultToFavorite));
                        if (result.IsFavorite)
                        {
                            // The repository result is an affected-row count, and a message is
                            // published only when it is nonzero.
                            if (await _favoriteRepository.Delete(result.Entity) != 0)
                            {
                                messenger.Publish<DeleteFavoriteMessage>(new DeleteFavoriteMessage(this, result.Entity.Id));
                            }
                        }
                        else
                        {
                            var entity = new FavoriteEntity(result);
                            if (await _favoriteRepository.Insert(entity) != 0)
                            {
                                // The stored entity is attached so a later delete and
                                // UpdateFavoriteMessage matching by id can find this person.
                                result.Entity = entity;
                                messenger.Publish<AddFavoriteMessage>(new AddFavoriteMessage(this, new FavoriteModel(entity)));
                            }
                        }
                        // The flag flips after the repository call in both branches, and the toast
                        // text follows the new value.
                        result.IsFavorite = !result.IsFavorite;
                        ShowToast(result.IsFavorite ? "Added to favorites" : "Deleted from favorites", false);
                    });
                return _addResultToFavorite;
            }
        }
        public IMvxCommand<PersonModel> SelectResult
        {
            get
            {
                _selectResult = _selectResult ?? new MvxCommand<PersonModel>(result =>
                {
                    logger.LogTrace(TAG + "." + nameof(SelectResult));
                    selectedPerson = result;
                    // When TryShowAd returns true, no navigation happens here.
                    if (!this.TryShowAd())
                    {
                        ContinueCommand.Execute();
                    }
                });
                return _selectResult;
            }
        }

        public IMvxAsyncCommand ContinueCommand
        {
            get
            {
                _continueCommand = _continueCommand ?? new MvxAsyncCommand(
                    async () =>
                    {
                        logger.LogTrace(TAG + "." + nameof(ContinueCommand));

                        popupService.HideSnackbar();

                        // The snackbar is hidden before navigating, and the loader is hidden once
                        // Navigate completes.
                        await this.NavigationService.Navigate<PersonDetailsViewModel, PersonModel>(selectedPerson);

                        loaderService.HideLoading();
                    });
                return _continueCommand;
            }
        }

        public IMvxAsyncCommand RefreshCommand
        {
            get
            {
                _refreshCommand = _refreshCommand ?? new MvxAsyncCommand(
                    async () =>
                    {
                        logger.LogTrace(TAG + "." + nameof(RefreshCommand));

                        // IsBusy stays true through the fetch and the listener call.
                        // GenerateResults catches its own exceptions, so execution reaches the
                        // reset.
                        IsBusy = true;

                        using (loaderService.Loading("Loading data..."))
                        {
                            // The list is cleared in place rather than replaced, so the instance
                            // GenerateResults captures still matches and its result is kept.
                            this.Results.Clear();
                            await this.GenerateResults();

                            RefreshListener?.Invoke(this, EventArgs.Empty);
                        }

                        IsBusy = false;
                    });
                return _refreshCommand;
            }
        }

        public MvxObservableCollection<BasePersonModel> Results
        {
            get => _results;
            // SetProperty raises a change notification for the bound view.
            set => SetProperty(ref _results, value);
        }
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }
        public EventHandler? RefreshListener { get; set; }
    }
}
