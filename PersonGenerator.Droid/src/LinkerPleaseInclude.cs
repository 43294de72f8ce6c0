/*
 * Holds methods that touch the events, properties and constructors of Android widgets, MvvmCross
 * types and .NET interfaces, so the linker sees these members as used and keeps them in the
 * trimmed app. MvvmCross binding reaches these members by name through reflection, which the
 * linker cannot follow. The class-level Preserve attribute keeps the methods here, and each
 * method's body pulls in the framework members it references.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime;
using System.Windows.Input;

using Android.App;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;

using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Color.Platforms.Android;
using MvvmCross.Plugin.Visibility.Platforms.Android;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace PersonGenerator.Droid {
    /// <summary>
    /// AllMembers keeps the Include overloads from being stripped, and that in turn keeps
    /// everything they reference.
    /// </summary>
    [Android.Runtime.Preserve(AllMembers = true)]
    public class LinkerPleaseInclude {
        public void Include(Button button) {
            // Subscribing to Click keeps the event, and the self-assignment keeps both the getter
            // and the setter of Text for the Text binding target.
            button.Click += (s, e) => {
                button.Text = $"{button.Text}";
            };
        }

        //"please_preserve_checkbox"
        public void Include(CheckBox checkBox) {
            // Reading and writing Checked keeps both of its accessors, alongside the CheckedChange
            // event.
            checkBox.CheckedChange += (object sender, CompoundButton.CheckedChangeEventArgs args) => {
                checkBox.Checked = !checkBox.Checked;
            };
        }

        //"please_preserve_switch"
        public void Include(Switch @switch) {
            @switch.CheckedChange += (object sender, CompoundButton.CheckedChangeEventArgs args) => {
                @switch.Checked = !@switch.Checked;
            };
        }

        /// <summary>
        /// View covers the base Click and LongClick events plus ContentDescription, which every
        /// widget subclass shares.
        /// </summary>
        public void Include(View view) {
            view.Click += (s, e) => {
                view.ContentDescription = $"{view.ContentDescription}";
            };

            view.LongClick += (s, e) => {
                view.ContentDescription = $"{view.ContentDescription}";
            };
        }

        //"please_preserve_textview"
        public void Include(TextView text) {
            // Keeps the AfterTextChanged event and the Text accessors. Hint is read and written
            // outside the handler, so its accessors are kept too.
            text.AfterTextChanged += (object sender, Android.Text.AfterTextChangedEventArgs args) => {
                text.Text = $"{text.Text}";
            };
            text.Hint = $"{text.Hint}";
        }

        //"please_preserve_checkedtextview"
        public void Include(CheckedTextView text) {
            text.AfterTextChanged += (object sender, Android.Text.AfterTextChangedEventArgs args) => {
                text.Text = $"{text.Text}";
            };
            text.Hint = $"{text.Hint}";
        }

        //"please_preserve_compoundbutton"
        public void Include(CompoundButton cb) {
            cb.CheckedChange += (object sender, CompoundButton.CheckedChangeEventArgs args) => {
                cb.Checked = !cb.Checked;
            };
        }

        //"please_preserve_seekbar"
        public void Include(SeekBar sb) {
            sb.ProgressChanged += (object sender, SeekBar.ProgressChangedEventArgs args) => {
                // A single increment references both the getter and the setter of Progress.
                sb.Progress = sb.Progress + 1;
            };
        }

        //"please_preserve_radiogroup"
        public void Include(RadioGroup radioGroup) {
            radioGroup.CheckedChange += (object sender, RadioGroup.CheckedChangeEventArgs args) => {
                // Keeps Check(int) and the CheckedId property of the event args.
                radioGroup.Check(args.CheckedId);
            };
        }

        //"please_preserve_radiobutton"
        public void Include(RadioButton radioButton) {
            radioButton.CheckedChange += (object sender, CompoundButton.CheckedChangeEventArgs args) => {
                radioButton.Checked = args.IsChecked;
            };
        }

        //"please_preserve_ratingbar"
        public void Include(RatingBar ratingBar) {
            ratingBar.RatingBarChange += (object sender, RatingBar.RatingBarChangeEventArgs args) => {
                // Adding zero references both Rating accessors.
                ratingBar.Rating = 0 + ratingBar.Rating;
            };
        }

        //"please_preserve_activity"
        public void Include(Activity act) {
            act.Title = $"{act.Title}";
        }

        //"please_preserve_inotifycollectionchanged"
        public void Include(INotifyCollectionChanged changed) {
            changed.CollectionChanged += (object s, NotifyCollectionChangedEventArgs e) => {
                // Interpolating every property of the event args keeps each of their getters.
                var msg = $"{e.Action}{e.NewItems}{e.NewStartingIndex}{e.OldItems}{e.OldStartingIndex}";
            };
        }

        //"please_preserve_icommand"
        public void Include(ICommand command) {
            command.CanExecuteChanged += (s, e) => {
                // References CanExecute, Execute and CanExecuteChanged, the three ICommand members
                // that command bindings call.
                if (command.CanExecute(null)) {
                    command.Execute(null);
                }
            };
        }

        //"please_preserve_imvxpropertyinjector"
        public void Include(MvxPropertyInjector injector) {
            // Calling the parameterless constructor keeps it for creation through IoC.
            injector = new MvxPropertyInjector();
        }

        //"please_preserve_inotifypropertychanged"
        public void Include(INotifyPropertyChanged changed) {
            changed.PropertyChanged += (object sender, PropertyChangedEventArgs e) => {
                var name = e.PropertyName;
            };
        }

        //"please_preserve_taskbasedbindingcontext"
        public void Include(MvxTaskBasedBindingContext context) {
            context.Dispose();
            // References both Dispose and the parameterless constructor.
            new MvxTaskBasedBindingContext().Dispose();
        }

        //"please_preserve_mvxnavigationservice"
        public void Include(MvxNavigationService service, IMvxViewModelLoader loader, IMvxViewDispatcher viewDispatcher) {
            // Referencing this three-argument constructor keeps it.
            service = new MvxNavigationService(null, viewDispatcher, Mvx.IoCProvider);
        }

        public void Include(ConsoleColor color) {
            //WIth MvvmCross.Logger you can set console color
            Console.Write("");
            Console.WriteLine("");

            // Reads ForegroundColor once and assigns it six values, which keeps the property's
            // getter and setter along with Console.Write and WriteLine.
            color = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Red;
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.ForegroundColor = ConsoleColor.Magenta;
            Console.ForegroundColor = ConsoleColor.White;
            Console.ForegroundColor = ConsoleColor.Gray;
            Console.ForegroundColor = ConsoleColor.DarkGray;

        }
    }
}
