namespace PersonGenerator.Core.Models;

/// <summary>
/// A row of the generator list: a person or an ad. Built with DeletableItem's parameterless
/// constructor, so a generator row has no delete id.
/// </summary>
public class BasePersonModel : DeletableItem
{
}
