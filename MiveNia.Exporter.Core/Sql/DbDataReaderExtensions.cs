/*
 * Streams rows from a data reader as an async sequence, reading every result set in turn and
 * mapping each row with Dapper. Rows go either straight to T, or through a dictionary of column
 * names to values that a caller-supplied function converts. The reader is disposed at the end only
 * when the caller asks for it.
 */
using System.Data.Common;
using System.Runtime.CompilerServices;
using Dapper;

namespace MiveNia.Exporter.Core.Sql;

public static class DbDataReaderExtensions
{
    public static async IAsyncEnumerable<T> ToAsyncEnumerable<T>(this DbDataReader dbDataReader, bool disposeReader = false)
    {
        try
        {
            // The parser is built once from the reader's current column layout and reused for
            // every row of every later result set.
            var parseRow = SqlMapper.GetRowParser<T>(dbDataReader);
            do
            {
                // ReadAsync steps through the rows of the current result set, then NextResultAsync
                // moves to the next set, so an empty set just yields nothing.
                while (await dbDataReader.ReadAsync().ConfigureAwait(false))
                {
                    yield return parseRow(dbDataReader);
                }
            } while (await dbDataReader.NextResultAsync().ConfigureAwait(false));
        }
        finally
        {
            // Disposal also runs when the caller stops early or an exception is thrown.
            if (disposeReader)
            {
                await dbDataReader.DisposeAsync().ConfigureAwait(false);
            }
        }
    }

    public static async IAsyncEnumerable<T> ToAsyncEnumerable<T>(this DbDataReader dbDataReader, Func<IDictionary<string, object>, T> parseRow, bool disposeReader = false)
    {
        try
        {
            // Requesting an object parser gives Dapper's dynamic rows, whose column-name-to-value
            // dictionary view is what the callback receives.
            var parseDictionary = SqlMapper.GetRowParser<object>(dbDataReader);
            do
            {
                while (await dbDataReader.ReadAsync().ConfigureAwait(false))
                {
                    var dictionary = parseDictionary(dbDataReader) as IDictionary<string, object>;
                    yield return parseRow(dictionary!);
                }
            } while (await dbDataReader.NextResultAsync().ConfigureAwait(false));
        }
        finally
        {
            if (disposeReader)
            {
                await dbDataReader.DisposeAsync().ConfigureAwait(false);
            }
        }
    }
}
