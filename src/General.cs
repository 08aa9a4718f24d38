using System;
using System.Globalization;

public class General
{
    // The page shows and takes dates as dd/MM/yyyy; the database is given yyyy-MM-dd.
    public static string DateConversion(string date)
    {
        return DateTime.ParseExact(date, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
    }
}
