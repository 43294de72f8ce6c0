/*
 * Sorts list items into person and ad view types and maps each type to its row layout, so a
 * recycler view can mix both kinds; any other item falls back to ItemTemplateId.
 */
using MvvmCross.DroidX.RecyclerView.ItemTemplates;

using PersonGenerator.Core.Models;

namespace PersonGenerator.Droid {
    public class PersonTemplateSelector : IMvxTemplateSelector {
        /// <summary>
        /// The two view type numbers only need to differ from each other and from -1, and both
        /// methods below must use the same pair.
        /// </summary>
        private const int PersonViewType = 1;
        private const int AdViewType = 2;

        private const int PersonItemLayoutId = Resource.Layout.item_person;
        private const int AdItemLayoutId = Resource.Layout.item_ad;

        /// <summary>
        /// Layout for unmatched view types; it is 0 unless set.
        /// </summary>
        public int ItemTemplateId { get; set; }

        /// <summary>
        /// Items other than PersonModel and AdModel get -1, and GetItemLayoutId falls back to
        /// ItemTemplateId for that type.
        /// </summary>
        public int GetItemViewType(object item) {
            if (item is PersonModel)
                return PersonViewType;
            if (item is AdModel)
                return AdViewType;
            return -1;
        }

        public int GetItemLayoutId(int viewType) {
            if (viewType == PersonViewType)
                return PersonItemLayoutId;
            if (viewType == AdViewType)
                return AdItemLayoutId;
            return ItemTemplateId;
        }
    }
}
