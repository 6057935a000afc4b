/*
 * Plug-in settings read by Zahlungsart on each import; Category and DisplayName group and label
 * the properties, and all but OrderIDLaenge are strings.
 */
using System.ComponentModel;

public class MySettings
{
    [Category("Dateiformat de/en"), DisplayName("Ländereinstellung")]
    public string culture { get; set; }

    [Category("Länge OrderID"), DisplayName("Länge der OrderID")]
    public int OrderIDLaenge { get; set; }



    [Category("Sachkonten"), DisplayName("Klärungskonto")]
    public string Klaerungskonto { get; set; }

    [Category("Sachkonten"), DisplayName("Gebühren Konto")]
    public string GebuehrenKonto { get; set; }

    [Category("Sachkonten")]
    public string Sachkonto { get; set; }



    // Reiter Buchungserfassung
    [Category("Buchungserfassung"), DisplayName("Name der Sitzung")]
    public string SitzungName { get; set; }



    // Section Steuern
    [DisplayName("Steuercode")]
    public string Steuercode { get; set; }

    [DisplayName("Gebühr mit Steuer buchen (ja/nein)")]
    public string GebuehrMitSteuerBuchen { get; set; }
}
