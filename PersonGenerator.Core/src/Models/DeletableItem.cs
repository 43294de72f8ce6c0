/*
 * A view model base that resolves the messenger from the IoC container when constructed and
 * exposes a lazily created delete command, which publishes a DeleteItemMessage carrying the item
 * itself and its id; the fields are kept out of JSON.
 */
using System;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;

namespace PersonGenerator.Core.Models;

public class DeletableItem : MvxViewModel
{
    [JsonIgnore] 
    private readonly Guid? _id;
    
    [JsonIgnore]
    public IMvxMessenger messenger;
    
    [JsonIgnore]
    private MvxCommand _deleteCommand;



    public DeletableItem()
    {
        messenger = Mvx.IoCProvider.Resolve<IMvxMessenger> ();
    }

    public DeletableItem(Guid? id)
    {
        messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
        _id = id;
    }
    
    [JsonIgnore]
    public IMvxCommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new MvxCommand(() =>
    {
        // An item built with the parameterless constructor, or with a null id, has no id, so
        // running its delete command publishes nothing.
        if (_id.HasValue)
        {
            messenger.Publish(new DeleteItemMessage(this, _id.Value));
        }
    }));
}
