using System;
using System.Data;

namespace DokumentLibraryCore
{
    /// <summary>
    /// Base of the typed tables: the columns are given as name/type pairs, rows are of type TRow.
    /// </summary>
    public class TypedTable<TRow> : TypedTableBase<TRow> where TRow : DataRow
    {
        private readonly Func<DataRowBuilder, TRow> nowyWiersz;

        public TypedTable(string nazwa, Func<DataRowBuilder, TRow> nowyWiersz, params object[] kolumny)
        {
            TableName = nazwa;
            this.nowyWiersz = nowyWiersz;
            for (int i = 0; i < kolumny.Length; i += 2)
            {
                Columns.Add((string)kolumny[i], (Type)kolumny[i + 1]);
            }
        }

        public TRow this[int index] => (TRow)Rows[index];

        public int Count => Rows.Count;

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => nowyWiersz(builder);

        protected override Type GetRowType() => typeof(TRow);
    }

    /// <summary>
    /// Base of the typed rows: an empty value reads as "" for text and as the type's default
    /// otherwise.
    /// </summary>
    public class TypedRow : DataRow
    {
        public TypedRow(DataRowBuilder builder) : base(builder)
        {
        }

        protected T Get<T>(string kolumna)
        {
            object v = this[kolumna];
            if (v is DBNull) return typeof(T) == typeof(string) ? (T)(object)"" : default(T);
            return (T)Convert.ChangeType(v, typeof(T));
        }

        protected void Set(string kolumna, object wartosc)
        {
            this[kolumna] = wartosc ?? DBNull.Value;
        }
    }
}
