/*
 * Lets RecyclerView items be swiped left or right, with dragging turned off, and deletes a swiped
 * item by running the DeleteCommand of the DeletableItem bound to its row.
 */
using Android.Runtime;
using AndroidX.RecyclerView.Widget;
using MvvmCross.DroidX.RecyclerView;
using PersonGenerator.Core.Models;

namespace PersonGenerator.Droid.Listeners
{
    public class SwipeToDismissTouchHelperCallback : ItemTouchHelper.SimpleCallback
    {
        /// <summary>
        /// Needed by the Android runtime when it wraps an existing Java instance of this callback.
        /// </summary>
        public SwipeToDismissTouchHelperCallback(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Zero drag directions disables moving; only horizontal swipes are reported.
        /// </summary>
        public SwipeToDismissTouchHelperCallback() : base(0, ItemTouchHelper.Left | ItemTouchHelper.Right) { }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            return false;
        }

        /// <summary>
        /// Every row must be an MvxRecyclerViewHolder whose DataContext is a DeletableItem, or the
        /// casts throw InvalidCastException.
        /// </summary>
        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
            ((DeletableItem)((MvxRecyclerViewHolder)viewHolder).DataContext).DeleteCommand.Execute();
        }
    }
}
