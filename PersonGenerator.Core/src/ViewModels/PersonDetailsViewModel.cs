/*
 * Shows one person's details split over three tabs (user, contact and location), lets the user
 * toggle that person as a favorite and opens the picture in a browser view. SpecificPrepare fills
 * the picture, flag, name and the three PersonDetailModel lists from the PersonModel, and
 * ViewCreated then shows the user tab. Each tab or picture command stores its own name in
 * selectedProcess and calls TryShowAd; when that returns false it runs ContinueCommand at once,
 * which switches on selectedProcess to decide what happens. Favorite changes are saved on a
 * background task and announced through the messenger.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using PersonGenerator.Core.Models;

namespace PersonGenerator.Core.ViewModels
{
    public class PersonDetailsViewModel : BaseViewModel<PersonModel>
    {
        private readonly IRepository<FavoriteEntity> _favoriteRepository;

        /// <summary>
        /// Name of the last command that asked to continue; ContinueCommand switches on it, and a
        /// null or unknown value makes it only hide the loader.
        /// </summary>
        private string selectedProcess;
        
        private MvxCommand _showImageCommand;
        private MvxCommand _selectUserDataCommand;
        private MvxCommand _selectEmailDataCommand;
        private MvxCommand _selectLocationDataCommand;
        private MvxAsyncCommand _continueCommand;

        /// <summary>
        /// Raised with the tab that just became visible, so a subscriber can restyle the tab
        /// buttons.
        /// </summary>
        public EventHandler<ButtonEventArgs> RefreshTabButtonsEvent { get; set; }
        private MvxObservableCollection<PersonDetailModel> _userData;
        private MvxObservableCollection<PersonDetailModel> _emailData;
        private MvxObservableCollection<PersonDetailModel> _locationData;
        private bool _isUserDataVisible;
        private bool _isEmailDataVisible;
        private bool _isLocationDataVisible;
        private string _picture;
        private string _flag;

        public string Fullname { get; set; }
        /// <summary>
        /// Kept so UpdateFavoriteState can flip IsFavorite and reach or replace the stored Entity.
        /// </summary>
        public PersonModel Model { get; set; }

        public PersonDetailsViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService)
            : base(logProvider, navigationService)
        {
            // The repository is built on the Connection supplied by the base class.
            _favoriteRepository = new Repository<FavoriteEntity>(Connection);
        }

        public override void SpecificPrepare(PersonModel model)
        {
            Model = model;
            // The picture URL as a string; ContinueCommand later uses it as the dictionary key
            // passed to the browser view.
            Picture = model.Person.Picture.Large.ToString();
            Fullname = $"{model.Person.Name}";
            // The nationality code is lowered, e.g. "GB" becomes "gb"; the same lowered code feeds
            // GetCountryName for the Country row.
            Flag =model.Person.Nat.ToLower();
            // The age shown comes from Helpers.GetAge rather than straight from Dob.Age, and the
            // same value is passed to GetBirthDate for the Date of birth row.
            var age = Helpers.GetAge(model.Person.Gender,model.Person.Picture.Thumbnail.ToString(), model.Person.Dob.Age);
            var birthday = model.Person.Dob.Date.Date;
            // Each row gets helperService and popupService from the base class; list order is the
            // row order of the tab.
            UserData = new MvxObservableCollection<PersonDetailModel>
            {
                new PersonDetailModel("Fullname", $"{model.Person.Name}", helperService, popupService),
                new PersonDetailModel("Firstname", model.Person.Name.First.FirstCharToUpper(), helperService, popupService),
                new PersonDetailModel("Surname", model.Person.Name.Last.FirstCharToUpper(), helperService, popupService),
                new PersonDetailModel("Age", age.ToString(), helperService, popupService),
                new PersonDetailModel("Date of birth", Helpers.GetBirthDate(birthday, age).ToShortDateString(), helperService, popupService),
                new PersonDetailModel("Gender", model.Person.Gender.FirstCharToUpper(), helperService, popupService)
            };
            // Contact tab rows, including the login username and password.
            EmailData = new MvxObservableCollection<PersonDetailModel>
            {
                new PersonDetailModel("Email", model.Person.Email, helperService, popupService),
                new PersonDetailModel("Phone", model.Person.Phone, helperService, popupService),
                new PersonDetailModel("Username", model.Person.Login.Username, helperService, popupService),
                new PersonDetailModel("Password", model.Person.Login.Password, helperService, popupService)
            };
            // Location tab rows; region and city are capitalized, while postcode and street are
            // shown as given.
            LocationData = new MvxObservableCollection<PersonDetailModel>
            {
                new PersonDetailModel("Country", model.Person.Nat.ToLower().GetCountryName(), helperService, popupService),
                new PersonDetailModel("Region", model.Person.Location.State.FirstCharToUpper(), helperService, popupService),        
                new PersonDetailModel("Postal code", model.Person.Location.Postcode, helperService, popupService)        ,        
                new PersonDetailModel("City", model.Person.Location.City.FirstCharToUpper(), helperService, popupService) ,        
                new PersonDetailModel("Street address", model.Person.Location.Street.ToString(), helperService, popupService)         
            };
        }
        
        /// <summary>
        /// Each view creation resets to the user tab and notifies subscribers, whatever tab was
        /// chosen before.
        /// </summary>
        public override void ViewCreated()
        {
            base.ViewCreated();

            IsUserDataVisible = true;
            IsEmailDataVisible = IsLocationDataVisible = false;
            RefreshTabButtonsEvent?.Invoke(this, ButtonEventArgs.User);
        }
        
        public void UpdateFavoriteState()
        {

            logger.LogTrace($"{TAG}.{nameof(UpdateFavoriteState)}");

            // The flag is flipped first so the UI reacts at once; each failure branch below flips
            // it back when the repository reports zero rows or throws. The task acts on the value
            // this call set, even if a second tap flips the flag again before it runs.
            var isFavorite = Model.IsFavorite = !Model.IsFavorite;

            Task.Run(async () =>{
                try
                {
                    if(!isFavorite)
                    {
                        // A non-zero row count means the delete succeeded; subscribers are sent
                        // the removed entity's id.
                        if (await _favoriteRepository.Delete(Model.Entity) != 0)
                        {
                            ShowToast("Removed from favorites");
                            messenger.Publish(new DeleteFavoriteMessage(this,Model.Entity.Id));
                        }
                        else Model.IsFavorite = !Model.IsFavorite;
                    }
                    else
                    {
                        // The new entity is stored on Model only after the insert succeeds, so a
                        // later delete targets the saved row.
                        var entity = new FavoriteEntity(Model);
                        if (await _favoriteRepository.Insert(entity) != 0)
                        {
                            Model.Entity = entity;
                            ShowToast("Added to favorites");
                            messenger.Publish(new AddFavoriteMessage(this,new FavoriteModel(entity)));
                        }
                        else  Model.IsFavorite = !Model.IsFavorite;
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "");
                    // Sets the flag from the captured value instead of toggling it, so it ends at
                    // the state it had before this call even if another tap changed it meanwhile.
                    Model.IsFavorite = !isFavorite;
                }

            });
        }

        
        /// <summary>
        /// The command name is recorded before TryShowAd, so ContinueCommand acts on it whether it
        /// runs at once here or later.
        /// </summary>
        public IMvxCommand ShowImageCommand => _showImageCommand ?? (_showImageCommand = new MvxCommand(() =>
        {
            logger.LogTrace($"{TAG}.{nameof(ShowImageCommand)}");

            selectedProcess = nameof(ShowImageCommand);
            
            if (!TryShowAd()) ContinueCommand.Execute();
            
        }));
        
        
        /// <summary>
        /// Same pattern as ShowImageCommand, leading to the user tab.
        /// </summary>
        public IMvxCommand SelectUserDataCommand => _selectUserDataCommand ?? (_selectUserDataCommand = new MvxCommand(() =>
        {
            logger.LogTrace($"{TAG}.{nameof(SelectUserDataCommand)}");

            selectedProcess = nameof(SelectUserDataCommand);
            
            if (!TryShowAd()) ContinueCommand.Execute();
            
        }));
        
        
        /// <summary>
        /// Same pattern, leading to the contact tab.
        /// </summary>
        public IMvxCommand SelectEmailDataCommand => _selectEmailDataCommand ?? (_selectEmailDataCommand = new MvxCommand(() =>
        {
            logger.LogTrace($"{TAG}.{nameof(SelectEmailDataCommand)}");

            selectedProcess = nameof(SelectEmailDataCommand);
            
            if (!TryShowAd()) ContinueCommand.Execute();
            
        }));
        
        
        /// <summary>
        /// Same pattern, leading to the location tab.
        /// </summary>
        public IMvxCommand SelectLocationDataCommand => _selectLocationDataCommand ?? (_selectLocationDataCommand = new MvxCommand(() =>
        {
            logger.LogTrace($"{TAG}.{nameof(SelectLocationDataCommand)}");

            selectedProcess = nameof(SelectLocationDataCommand);
            
            if (!TryShowAd()) ContinueCommand.Execute();
            
        }));
        
        
        
        /// <summary>
        /// Carries out the step chosen in selectedProcess and then hides the loader, also when no
        /// case matches.
        /// </summary>
        public IMvxAsyncCommand ContinueCommand => _continueCommand ?? (_continueCommand = new MvxAsyncCommand(async () =>
        {
            logger.LogTrace($"{TAG}.{nameof(ContinueCommand)}",selectedProcess);
            
            switch (selectedProcess)
            {
                case nameof(ShowImageCommand):
                    var parameter = new Dictionary<string, string>();
                    // The dictionary has a single entry whose key is the picture URL and whose
                    // value is the full name.
                    parameter.Add(Picture, Fullname);

                    await NavigationService.Navigate<BrowserViewModel, Dictionary<string, string>>(parameter);
                    break;
                case nameof(SelectUserDataCommand):
                    // Each tab case leaves exactly one visibility flag true and reports that tab
                    // through RefreshTabButtonsEvent.
                    IsUserDataVisible = true;
                    IsEmailDataVisible = IsLocationDataVisible = false;
                    RefreshTabButtonsEvent?.Invoke(this, ButtonEventArgs.User);
                    break;
                case nameof(SelectEmailDataCommand):
                    IsEmailDataVisible = true;
                    IsUserDataVisible = IsLocationDataVisible = false;
                    RefreshTabButtonsEvent?.Invoke(this, ButtonEventArgs.Email);
                    break;
                case nameof(SelectLocationDataCommand):
                    IsLocationDataVisible = true;
                    IsEmailDataVisible = IsUserDataVisible = false;
                    RefreshTabButtonsEvent?.Invoke(this, ButtonEventArgs.Location);
                    break;
            }
            
            loaderService.HideLoading();
        }));
        
     


        /// <summary>
        /// The collections and flags below go through SetProperty, which raises a change
        /// notification when a new value is assigned, so bound views update.
        /// </summary>
        public MvxObservableCollection<PersonDetailModel> UserData
        {
            get => _userData;
            set => SetProperty(ref _userData, value);
        }
        public MvxObservableCollection<PersonDetailModel> EmailData
        {
            get => _emailData;
            set => SetProperty(ref _emailData, value);
        }
        public MvxObservableCollection<PersonDetailModel> LocationData
        {
            get => _locationData;
            set => SetProperty(ref _locationData, value);
        }

        public bool IsUserDataVisible
        {
            get => _isUserDataVisible;
            set => SetProperty(ref _isUserDataVisible, value);
        }
        public bool IsEmailDataVisible
        {
            get => _isEmailDataVisible;
            set => SetProperty(ref _isEmailDataVisible, value);
        }
        public bool IsLocationDataVisible
        {
            get => _isLocationDataVisible;
            set => SetProperty(ref _isLocationDataVisible, value);
        }
        
        
        /// <summary>
        /// Set in SpecificPrepare and used as the key of the browser navigation parameter.
        /// </summary>
        public string Picture
        {
            get => _picture;
            set => SetProperty(ref _picture, value);
        }
        
        public string Flag
        {
            get => _flag;
            set => SetProperty(ref _flag, value);
        }
        
    }
}
