// The device stand-in's screen: the top activity, its visible views with their ids and texts, list rows,
// the open dialog and the menu, as text.
using System.Text;
using Android.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.ViewPager.Widget;
using Com.Google.Android.Ads.NativeTemplates;
using Google.Android.Material.Navigation;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Device;

internal static class Screen
{
    /// <summary>The visible views of the tree, depth first; of a view pager only the current page.</summary>
    public static IEnumerable<View> Views(View root)
    {
        if (root == null || root.Visibility == ViewStates.Gone) yield break;
        yield return root;
        if (root is not ViewGroup group) yield break;
        var children = root is ViewPager pager ? group.Children.Skip(pager.CurrentItem).Take(1) : group.Children;
        foreach (var view in children.ToList().SelectMany(Views)) yield return view;
    }

    public static string Describe()
    {
        var text = new StringBuilder();
        var activity = ActivityThread.TopActivity;
        if (activity == null) return "no activity\n";
        var toolbar = (activity as AppCompatActivity)?.Toolbar;
        text.AppendLine($"activity: {activity.GetType().Name} | title: {toolbar?.Title} | theme: {Name(activity.ThemeResId)}");
        foreach (var view in Views(activity.ContentView).Where(v => v.Id != 0 || v is TextView))
        {
            text.AppendLine("  " + Describe(view));
            if (view is MvxRecyclerView list)
                for (var i = list.FirstVisiblePosition; i < list.FirstVisiblePosition + list.ChildCount; i++)
                    text.AppendLine($"    {i}: {Row(list.Rows[i].ItemView)}");
        }
        if (AlertDialog.Current is { } dialog)
        {
            text.AppendLine($"dialog: {dialog.Title}" + (dialog.Message == null ? "" : " | " + dialog.Message.Trim()));
            for (var i = 0; i < (dialog.Items?.Length ?? 0); i++)
                text.AppendLine($"  {i} [{((dialog.MultiChoice ? dialog.CheckedItems[i] : dialog.CheckedItem == i) ? "x" : " ")}] {dialog.Items[i]}");
            foreach (var view in Views(dialog.View).Where(v => v.Id != 0)) text.AppendLine("  " + Describe(view));
            text.AppendLine("  buttons: " + string.Join(", ", dialog.ButtonHandlers.Select(b => $"{b.Key.ToString().ToLower()} {b.Value.Text}")));
        }
        if (activity.Menu.Size() > 0)
            text.AppendLine("menu: " + string.Join(", ", ((Menu)activity.Menu).Items.Select(i => Name(i.ItemId) + (i.Icon?.Tint is { } tint ? $" ({tint})" : ""))));
        return text.ToString();
    }

    private static string Describe(View view)
    {
        var id = view.Id != 0 ? Name(view.Id) : view.GetType().Name;
        var detail = view switch
        {
            CompoundButton b => $"[{(b.Checked ? "x" : " ")}] {b.Text}",
            EditText e => $"= \"{e.Text}\"",
            TextView t => t.Text,
            MvxImageView i => i.ImageUrl,
            ImageView i => string.Join(" ", new[] { i.Drawable?.Name, i.ColorFilter is { } c ? "tint " + c : null, i.BackgroundColor is { } b ? "background " + b : null }.Where(x => x != null)),
            WebView w => w.Url,
            AndroidX.AppCompat.Widget.Toolbar t => t.Title,
            MvxRecyclerView l => $"{l.GetAdapter().ItemCount} rows",
            NavigationBarView n => string.Join(" ", ((Menu)n.Menu).Items.Select(i => (i.IsChecked ? "*" : "") + i.Title)),
            TemplateView t => t.NativeAd != null ? "native ad" : "",
            _ => ""
        };
        return $"{id}{(view.Visibility == ViewStates.Invisible ? " (invisible)" : "")}: {detail}".TrimEnd(' ', ':');
    }

    // A list row: the texts it shows, and the names of the marks (images) that are visible in it.
    private static string Row(View row) => string.Join(" | ", Views(row).Select(v => v switch
    {
        TextView t => t.Text,
        TemplateView t => t.NativeAd != null ? "native ad" : null,
        MvxImageView => null,
        ImageView i when i.Id != 0 => Name(i.Id),
        _ => null
    }).Where(s => !string.IsNullOrEmpty(s)));

    private static string Name(int id) => id == 0 ? "" : Application.Context.Resources.GetResourceEntryName(id);
}
