/*
 * Export helpers. GetCSVString turns a list into CSV text via System.Text.Json, and SaveAs hands
 * bytes to the browser-side saveAsFile function as Base64, since interop arguments travel as JSON.
 */
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace QuariVio.Services
{
    public static class FileUtil
    {
        /// <summary>
        /// Saving a csv data
        /// </summary>
        public static async Task SaveAs(IJSRuntime js, string filename, byte[] data)
{
    await js.InvokeAsync<object>(
        "saveAsFile",
        filename,
        Convert.ToBase64String(data));
}

/// <summary>
/// Returns CSV records from a list
/// </summary>
/// <param name="logs"></param>
public static string GetCSVString<T>(List<T> logs)
{
    using var doc = System.Text.Json.JsonSerializer.SerializeToDocument(logs);

    var rows = doc.RootElement.EnumerateArray();

    var sb = new StringBuilder();

    // An empty list yields an empty string, with no header row.
    if (!rows.Any())
    {
        return string.Empty;
    }

    // Headers come from the first item's property names only, so the columns line up only if every
    // item serializes the same properties in the same order.
    var headerCells = rows.First().EnumerateObject()
                .Select(o => o.Name);
    sb.AppendJoin(',', headerCells);
    sb.AppendLine();

    foreach (var item in rows)
    {
        // Line breaks and commas are stripped instead of quoted, so "a,b\n" becomes "ab".
        var s = item.EnumerateObject()
                    .Select(o => o.Value.ToString().Replace("\n", "")
                                                  .Replace("\r", "").Replace(",",""));

        sb.AppendJoin(',', s);
        sb.AppendLine();

    }

    return sb.ToString();
}

    }
}
