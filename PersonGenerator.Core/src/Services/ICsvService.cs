using System.Collections.Generic;
using PersonGenerator.Core.Models;

namespace PersonGenerator.Core.Services;

public interface ICsvService
{
    /// <summary>Writes a header and one row per item to a file the user picks, named fileName.</summary>
    void SaveCsv(List<PersonCsv> items, string fileName);
}
