/*
 * Picks the text for forms, grid columns, layout items and controls, and for a set of message
 * properties, from two built-in string tables. The choice between the tables is made once, from
 * the UI culture, when the class is first used. Every lookup goes from a key through
 * GetLocalizedText, which tries the alternate table when that language is active and then the
 * default table. FirstNonBlank then falls back to the caller's own text, so a missing entry leaves
 * the current text unchanged. The tables are switch statements that match a hash of the key first
 * and then compare the full key.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraLayout;
using StringTable = PropertyNames.StringTable;

namespace Desk.Licenses._localization
{
    /// <summary>
    /// Stateless apart from the language flag, so callers can invoke any helper at any time without
    /// setup or ordering.
    /// </summary>
    internal static class Messages
    {
        /// <summary>
        /// Runs once, before the first member access, so the detected language stays fixed for the
        /// whole process; changing CurrentUICulture later has no effect on lookups.
        /// </summary>
        static Messages()
        {
            Messages.currentLanguage = Messages.DetectLanguage();
        }

        /// <summary>
        /// Returns Alternate only when the lower-cased UI culture name starts with a prefix read
        /// from the string table; every other culture yields Default.
        /// </summary>
        private static LanguageFlag DetectLanguage()
        {
            try
            {
                // The culture name is lower-cased before the StartsWith test, so the table prefix
                // is matched against a lower-case name. The culture's full name is tested, so any
                // region variant sharing the prefix also selects Alternate.
                return CultureInfo.CurrentUICulture.ToString().ToLower().StartsWith(StringTable.GetString(1632479192 << 4 ^ 349859120))
                    ? LanguageFlag.Alternate
                    : LanguageFlag.Default;
            }
            catch (Exception)
            {
                // Any exception, whether from reading the culture or from the string table, falls
                // back to Default rather than failing the static constructor. A failing static
                // constructor would make every member of the class unusable.
                return LanguageFlag.Default;
            }
        }

        /// <summary>
        /// Uses the form's Name directly as the key, with no prefix, and keeps the current Text
        /// when no entry exists. Unlike the other helpers there is no null guard, so form must not
        /// be null.
        /// </summary>
        internal static void LocalizeForm(Form form)
        {
            form.Text = Messages.LookupText(form.Name, form.Text);
        }

        /// <summary>
        /// A null column is ignored. Otherwise the key is built from prefix and the column's Name,
        /// and the Caption stays as it is when nothing is found.
        /// </summary>
        internal static void LocalizeGridColumn(string prefix, GridColumn column)
        {
            if (column == null)
                return;
            column.Caption = Messages.LocalizeWithKey(prefix, column.Name, column.Caption);
        }

        /// <summary>
        /// Same pattern as the grid column helper, applied to the layout item's Text; a null item
        /// is skipped.
        /// </summary>
        internal static void LocalizeLayoutItem(string prefix, LayoutControlItem item)
        {
            if (item == null)
                return;
            item.Text = Messages.LocalizeWithKey(prefix, item.Name, item.Text);
        }

        /// <summary>
        /// Same pattern for a layout group's caption text; a null group is skipped.
        /// </summary>
        internal static void LocalizeLayoutGroup(string prefix, LayoutControlGroup group)
        {
            if (group == null)
                return;
            group.Text = Messages.LocalizeWithKey(prefix, group.Name, group.Text);
        }

        /// <summary>
        /// A SimpleButton is passed on as a plain Control, so buttons follow exactly the Control
        /// rules: key from prefix plus Name, null skipped.
        /// </summary>
        internal static void LocalizeButton(string prefix, SimpleButton button)
        {
            Messages.LocalizeControl(prefix, button);
        }

        /// <summary>
        /// Works for any WinForms control whose Text is its visible caption; a null control is
        /// ignored and Text is reassigned even when the lookup falls back.
        /// </summary>
        internal static void LocalizeControl(string prefix, Control control)
        {
            if (control == null)
                return;
            control.Text = Messages.LocalizeWithKey(prefix, control.Name, control.Text);
        }

        /// <summary>
        /// Joins prefix, a separator from the string table and name into one key. For example,
        /// prefix "frmMain", name "colName" and fallback "Name" form the key
        /// prefix+separator+"colName". If neither table has a non-blank entry for that key, the
        /// result is "Name", so the caption is unchanged.
        /// </summary>
        internal static string LocalizeWithKey(string prefix, string name, string fallback)
        {
            return Messages.FirstNonBlank(Messages.GetLocalizedText(prefix + StringTable.GetString(119301730 ^ 119301910) + name), fallback);
        }

        /// <summary>
        /// Looks the key up as given, with no prefix. The fallback is returned whenever the
        /// localized text is null, empty or only whitespace.
        /// </summary>
        internal static string LookupText(string key, string fallback)
        {
            return Messages.FirstNonBlank(Messages.GetLocalizedText(key), fallback);
        }

        /// <summary>
        /// With Alternate active, an empty alternate entry falls through to the default entry, and
        /// FirstNonBlank in the caller then falls through to the caller's fallback. That gives
        /// three levels: alternate text, then default text, then the caller's own text. With
        /// Default active the alternate table is never consulted.
        /// </summary>
        private static string GetLocalizedText(string key)
        {
            if (Messages.currentLanguage == LanguageFlag.Alternate)
                return Messages.FirstNonBlank(Messages.LookupAlternate(key), Messages.LookupDefault(key));
            return Messages.LookupDefault(key);
        }

        /// <summary>
        /// Returns the alternate-language text for a known key, or an empty string for any key not
        /// in the table. Callers rely on that empty result to trigger their fallback.
        /// </summary>
        private static string LookupAlternate(string key)
        {
            // The hash only narrows the search to one case. Each case still compares the whole
            // key, so a different key that happens to share a hash value reaches break and returns
            // empty.
            switch (StringHasher.ComputeStringHash(key))
            {
                case 166969401u:
                    // The exact string comparison guards against a hash match on an unrelated key;
                    // only an equal key returns the table text.
                    if (key == StringTable.GetString(2028990376 ^ 2028993620))
                        return StringTable.GetString(-1466843339 >> 6 ^ -22916666);
                    break;
                case 445550170u:
                    if (key == StringTable.GetString(-1995796471 ^ -1995799395))
                        return StringTable.GetString(523216956 ^ 523223002);
                    break;
                case 472312246u:
                    if (key == StringTable.GetString(unchecked(518537352 + -1534856865) ^ -1016323229))
                        return StringTable.GetString(-83886921 >> 6 ^ -1316548);
                    break;
                case 489089865u:
                    if (key == StringTable.GetString(unchecked(-(1192540528)) ^ -1192537024))
                        return StringTable.GetString(-1235079215 ^ -1235076857);
                    break;
                case 505867484u:
                    if (key == StringTable.GetString(172826588 ^ 172821696))
                        return StringTable.GetString(1969789107 ^ 1969786447);
                    break;
                case 671367289u:
                    if (key == StringTable.GetString(-1034042858 ^ -1034038330))
                        return StringTable.GetString(1140309004 >> 4 ^ 71265628);
                    break;
                case 907413012u:
                    if (key == StringTable.GetString(unchecked(-1960307102 + -458936189) ^ 1875727201))
                        return StringTable.GetString(-1900715447 ^ -1900709215);
                    break;
                case 922241214u:
                    if (key == StringTable.GetString(1478629962 ^ 1735721816 ^ 1062669148))
                        return StringTable.GetString(-954556684 ^ -954562512);
                    break;
                case 1385980108u:
                    if (key == StringTable.GetString(176834195 ^ 176837601))
                        return StringTable.GetString(unchecked(-1577696695 - -1407501685) ^ -170188948);
                    break;
                case 1404011351u:
                    if (key == StringTable.GetString(941318328 ^ 941323760))
                        return StringTable.GetString(122556085 ^ 122557973);
                    break;
                case 1661771473u:
                    if (key == StringTable.GetString(unchecked(518537352 + -1534856865) ^ -1016323917))
                        return StringTable.GetString(unchecked(-1577696695 - -1407501685) ^ -170192440);
                    break;
                case 1670296474u:
                    if (key == StringTable.GetString(446587432 >> 6 ^ 6974176))
                        return StringTable.GetString(349764683 ^ 349760347);
                    break;
                case 1677829324u:
                    if (key == StringTable.GetString(~663083566 ^ -663079575))
                        return StringTable.GetString(unchecked(-(-437376124)) ^ 437375026);
                    break;
                case 1708421476u:
                    if (key == StringTable.GetString(634304778 ^ 634301588))
                        return StringTable.GetString(243767571 ^ 243761173);
                    break;
                case 1824472456u:
                    if (key == StringTable.GetString(-1000970278 >> 4 ^ -62557517))
                        return StringTable.GetString(-1645711531 ^ -1645709453);
                    break;
                case 2023404179u:
                    if (key == StringTable.GetString(119301730 ^ 119304818))
                        return StringTable.GetString(unchecked(-1577696695 - -1407501685) ^ -170192654);
                    break;
                case 2045653487u:
                    if (key == StringTable.GetString(-832405644 ^ 1958038434 ^ -1160305982))
                        return StringTable.GetString(unchecked(-(-521882089)) ^ 521883723);
                    break;
                case 2733253375u:
                    if (key == StringTable.GetString(634304778 ^ 634301076))
                        return StringTable.GetString(-463955754 ^ -463958030);
                    break;
                case 2874049938u:
                    if (key == StringTable.GetString(478674855 >> 2 ^ 119667489))
                        return StringTable.GetString(672752445 ^ 672753627);
                    break;
                case 2935573446u:
                    if (key == StringTable.GetString(77767231 ^ 77771699))
                        return StringTable.GetString(-93160665 << 6 ^ -1667309750);
                    break;
                case 3049155153u:
                    if (key == StringTable.GetString(1218428139 ^ 1218424569))
                        return StringTable.GetString(-1843091741 ^ -1843089321);
                    break;
                case 3144737242u:
                    if (key == StringTable.GetString(~-1536323080 ^ 1536326493))
                        return StringTable.GetString(unchecked(-140006875 - -2042962377) ^ 1902957400);
                    break;
                case 3424652889u:
                    if (key == StringTable.GetString(unchecked(-885152310 - 1684090007) ^ 1725722417))
                        return StringTable.GetString(524417447 ^ 524410923);
                    break;
                case 3512062061u:
                    if (key == StringTable.GetString(176834195 ^ 176837477))
                        return StringTable.GetString(126446824 ^ 1704350326 ^ 1646208992);
                    break;
                case 3863427001u:
                    if (key == StringTable.GetString(-742706404 ^ -742710728))
                        return StringTable.GetString(790739500 ^ 790735946);
                    break;
                case 3888855482u:
                    if (key == StringTable.GetString(-911486772 ^ -911490278))
                        return StringTable.GetString(349764683 ^ 349760013);
                    break;
                case 3931118603u:
                    if (key == StringTable.GetString(1300935423 ^ 1300931095))
                        return StringTable.GetString(77767231 ^ 77771897);
                    break;
                case 4008062007u:
                    if (key == StringTable.GetString(-463955754 ^ -463958556))
                        return StringTable.GetString(622163043 ^ 622162053);
                    break;
                case 4131894526u:
                    if (key == StringTable.GetString(377519758 >> 5 ^ 11802364))
                        return StringTable.GetString(-1229697581 << 4 ^ 1799669064);
                    break;
                case 4213194035u:
                    if (key == StringTable.GetString(672752445 ^ 672757609))
                        return StringTable.GetString(unchecked(-140006875 - -2042962377) ^ 1902959732);
                    break;
            }
            // Reached for unknown keys and for hash matches whose key comparison failed. Empty
            // rather than null keeps FirstNonBlank's blank test as the single check.
            return string.Empty;
        }

        /// <summary>
        /// Same structure as LookupAlternate, but with the default-language texts. This is the
        /// table used when no alternate text exists.
        /// </summary>
        private static string LookupDefault(string key)
        {
            // As in the alternate table, a hash match alone is not enough; the key comparison in
            // each case decides.
            switch (StringHasher.ComputeStringHash(key))
            {
                case 166969401u:
                    if (key == StringTable.GetString(-121500478 ^ -121495746))
                        return StringTable.GetString(-1763284735 ^ -1763282029);
                    break;
                case 445550170u:
                    if (key == StringTable.GetString(1300935423 ^ 1300932203))
                        return StringTable.GetString(-1607319761 ^ -1607326689);
                    break;
                case 472312246u:
                    if (key == StringTable.GetString(~1407635154 ^ -1407638615))
                        return StringTable.GetString(unchecked(-310466268 - -1119197395) ^ 808736569);
                    break;
                case 489089865u:
                    if (key == StringTable.GetString(-923995276 ^ -237128636 ^ 959534560))
                        return StringTable.GetString(-233499791 ^ -233502427);
                    break;
                case 505867484u:
                    if (key == StringTable.GetString(1430700208 ^ 1430705068))
                        return StringTable.GetString(1046501294 ^ 1046498756);
                    break;
                case 671367289u:
                    if (key == StringTable.GetString(1046501294 ^ 1046496894))
                        return StringTable.GetString(-2132418052 ^ -2132411436);
                    break;
                case 907413012u:
                    if (key == StringTable.GetString(-463955754 ^ -463958702))
                        return StringTable.GetString(122556085 ^ 122557057);
                    break;
                case 922241214u:
                    if (key == StringTable.GetString(-911486772 ^ -911490430))
                        return StringTable.GetString(-1900715447 ^ -1900709953);
                    break;
                case 1385980108u:
                    if (key == StringTable.GetString(1988188381 << 1 ^ -318593848))
                        return StringTable.GetString(790739500 ^ 790734386);
                    break;
                case 1404011351u:
                    if (key == StringTable.GetString(1140309004 >> 4 ^ 71265928))
                        return StringTable.GetString(-1285011064 ^ -1285008798);
                    break;
                // The alternate table has no case for this hash value. Any key with this hash
                // therefore gets empty from LookupAlternate, and GetLocalizedText takes the
                // default text here even when Alternate is active.
                case 1476469673u:
                    if (key == StringTable.GetString(-1895632617 ^ -1895632677))
                        return StringTable.GetString(-721221466 ^ -721221300);
                    break;
                case 1661771473u:
                    if (key == StringTable.GetString(~-384848652 ^ 384844383))
                        return StringTable.GetString(unchecked(-1379803045 + 2141692725) ^ 761895306);
                    break;
                case 1670296474u:
                    if (key == StringTable.GetString(unchecked(-310466268 - -1119197395) ^ 808735391))
                        return StringTable.GetString(-395050046 ^ -395044420);
                    break;
                case 1677829324u:
                    if (key == StringTable.GetString(-395050046 ^ -395046022))
                        return StringTable.GetString(-1895632617 ^ -1895634701);
                    break;
                case 1708421476u:
                    if (key == StringTable.GetString(1993682382 ^ 1993685072))
                        return StringTable.GetString(-1995796471 ^ -1995797415);
                    break;
                case 1824472456u:
                    if (key == StringTable.GetString(-1900715447 ^ -1900710265))
                        return StringTable.GetString(~-1917068454 ^ 1917075413);
                    break;
                case 2023404179u:
                    if (key == StringTable.GetString(~1407635154 ^ -1407638211))
                        return StringTable.GetString(1014976763 ^ 1014975057);
                    break;
                case 2045653487u:
                    if (key == StringTable.GetString(-2132418052 ^ -2132412440))
                        return StringTable.GetString(349764683 ^ 349757609);
                    break;
                case 2733253375u:
                    if (key == StringTable.GetString(1125901283 ^ 1125904509))
                        return StringTable.GetString(-906980388 ^ -906982970);
                    break;
                case 2874049938u:
                    if (key == StringTable.GetString(377519758 >> 5 ^ 11798332))
                        return StringTable.GetString(-1951835446 ^ -1951838216);
                    break;
                case 2935573446u:
                    if (key == StringTable.GetString(-558602066 ^ -558597854))
                        return StringTable.GetString(523216956 ^ 523222710);
                    break;
                case 3049155153u:
                    if (key == StringTable.GetString(1778666412 ^ 1778670014))
                        return StringTable.GetString(524417447 ^ 524411877);
                    break;
                case 3144737242u:
                    if (key == StringTable.GetString(-906980388 ^ -906983802))
                        return StringTable.GetString(-297110552 ^ -297111572);
                    break;
                case 3424652889u:
                    if (key == StringTable.GetString(unchecked(-(1384183804)) ^ -1384178170))
                        return StringTable.GetString(634304778 ^ 634302216);
                    break;
                case 3512062061u:
                    if (key == StringTable.GetString(-832405644 ^ 1958038434 ^ -1160306400))
                        return StringTable.GetString(-395050046 ^ -395043056);
                    break;
                case 3863427001u:
                    if (key == StringTable.GetString(172826588 ^ 172822264))
                        return StringTable.GetString(-911486772 ^ -911486606);
                    break;
                case 3888855482u:
                    if (key == StringTable.GetString(-1746600738 ^ -240376780 ^ 1716046652))
                        return StringTable.GetString(357877834 << 2 ^ 1431517392);
                    break;
                case 3931118603u:
                    if (key == StringTable.GetString(193608549 ^ 193604493))
                        return StringTable.GetString(243767571 ^ 243761387);
                    break;
                case 4008062007u:
                    if (key == StringTable.GetString(-685572160 ^ -685577486))
                        return StringTable.GetString(-2040018572 << 6 ^ -1712175054);
                    break;
                case 4131894526u:
                    if (key == StringTable.GetString(240552436 ^ 240557308))
                        return StringTable.GetString(1947995286 ^ 1947997984);
                    break;
                case 4213194035u:
                    if (key == StringTable.GetString(~663083566 ^ -663080571))
                        return StringTable.GetString(176834195 ^ 176839803);
                    break;
            }
            // Unknown keys yield empty, which makes LookupText or LocalizeWithKey return the
            // caller's fallback.
            return string.Empty;
        }

        /// <summary>
        /// Each message property below reads a key and a fallback text from the string table and
        /// passes them to LookupText on every get. Nothing is cached, and the fallback is used when
        /// neither language table has a non-blank entry for that key.
        /// </summary>
        internal static string Customer
        {
            get
            {
                return Messages.LookupText(StringTable.GetString(1231223837 ^ 1231220705), StringTable.GetString(1969789107 ^ 1969785679));
            }
        }

        /// <summary>
        /// Resolved through the same key lookup as the other messages; if the key has no entry, the
        /// fallback text from the string table is returned.
        /// </summary>
        internal static string DemoLizenzSchlüsselIstAbgelaufen
        {
            get
            {
                return Messages.LookupText(StringTable.GetString(-906980388 ^ -906983476), StringTable.GetString(-954556684 ^ -954561820));
            }
        }

        /// <summary>
        /// Key and fallback come from separate table entries, so the fallback text is independent
        /// of the localized entries.
        /// </summary>
        internal static string LicenseActivationNotSuccessful
        {
            get
            {
                return Messages.LookupText(StringTable.GetString(1353359912 ^ 2077345162 ^ 729510902), StringTable.GetString(119301730 ^ 119304758));
            }
        }

        /// <summary>
        /// Evaluated afresh on each access, which keeps it consistent with the fixed language flag
        /// and avoids any shared mutable state.
        /// </summary>
        internal static string LicenseActivationSuccessful
        {
            get
            {
                return Messages.LookupText(StringTable.GetString(~663083566 ^ -663080635), StringTable.GetString(-923995276 ^ -237128636 ^ 959533988));
            }
        }

        /// <summary>
        /// Same lookup path as the other message properties; the result is never blank unless the
        /// fallback entry itself is blank.
        /// </summary>
        internal static string LicenseFileCouldNotBeLoaded
        {
            get
            {
                return Messages.LookupText(StringTable.GetString(-297110552 ^ -297113818), StringTable.GetString(unchecked(500468159 - -1407346314) ^ 1907811463));
            }
        }

        /// <summary>
        /// Returned text is used as-is; any value the caller wants to show alongside it is not
        /// inserted here.
        /// </summary>
        internal static string LicenseIsValidUntil
        {
            get
            {
                return Messages.LookupText(StringTable.GetString(596205324 ^ 596199940), StringTable.GetString(1201220639 << 4 ^ 2039665912));
            }
        }

        /// <summary>
        /// The key here is read from the same table entry as the key tested in the 4008062007 case
        /// of LookupDefault, so with Default active that case supplies the text.
        /// </summary>
        internal static string Licensing
        {
            get
            {
                return Messages.LookupText(StringTable.GetString(-685572160 ^ -685577486), StringTable.GetString(-721221466 ^ -721216108));
            }
        }

        /// <summary>
        /// Same pattern: the key goes through the alternate and default tables, then falls back to
        /// the second table entry.
        /// </summary>
        internal static string Loading
        {
            get
            {
                return Messages.LookupText(StringTable.GetString(847406987 ^ 847409859), StringTable.GetString(1125901283 ^ 1125906091));
            }
        }

        /// <summary>
        /// Like every property here it has no side effects, so it can be read repeatedly, for
        /// example while a progress display is refreshed.
        /// </summary>
        internal static string PleaseWait
        {
            get
            {
                return Messages.LookupText(StringTable.GetString(1880271202 ^ 1880276024), StringTable.GetString(~-384848652 ^ 384845393));
            }
        }

        /// <summary>
        /// Resolved with LookupText, so no prefix or separator is added to the key.
        /// </summary>
        internal static string Product
        {
            get
            {
                return Messages.LookupText(StringTable.GetString(122556085 ^ 122559431), StringTable.GetString(-923995276 ^ -237128636 ^ 959533634));
            }
        }

        /// <summary>
        /// Same lookup and fallback chain as the other message properties.
        /// </summary>
        internal static string ServerError
        {
            get
            {
                return Messages.LookupText(StringTable.GetString(446587432 >> 6 ^ 6974476), StringTable.GetString(-2040018572 << 6 ^ -1712174972));
            }
        }

        /// <summary>
        /// The property name is used only as an accessor; the text shown comes entirely from the
        /// key lookup or the fallback entry.
        /// </summary>
        internal static string SystemIDDerLizenzdateiPasstNichtZumAktuell
        {
            get
            {
                return Messages.LookupText(StringTable.GetString(523216956 ^ 523222434), StringTable.GetString(1014976763 ^ 1014973797));
            }
        }

        /// <summary>
        /// Same lookup pattern; the returned caption changes only with the language flag, which is
        /// fixed at startup.
        /// </summary>
        internal static string Type
        {
            get
            {
                return Messages.LookupText(StringTable.GetString(-1995796471 ^ -1995799041), StringTable.GetString(122556085 ^ 122559299));
            }
        }

        /// <summary>
        /// Falls back to its own table entry when no localized text exists, like the other
        /// properties.
        /// </summary>
        internal static string Unknown
        {
            get
            {
                return Messages.LookupText(StringTable.GetString(1988188381 << 1 ^ -318593096), StringTable.GetString(1201220639 << 4 ^ 2039666674));
            }
        }

        /// <summary>
        /// Returned exactly as found; if the text carries a placeholder, the caller must fill it
        /// in, because nothing here formats it.
        /// </summary>
        internal static string X0SerialNumberIsInvalid
        {
            get
            {
                return Messages.LookupText(StringTable.GetString(-1302377555 ^ -1302372935), StringTable.GetString(478674855 >> 2 ^ 119663101));
            }
        }

        /// <summary>
        /// Null, empty and whitespace-only values all count as missing. A table entry of only
        /// spaces therefore never replaces the fallback. For example, FirstNonBlank("  ", "Save")
        /// returns "Save".
        /// </summary>
        private static string FirstNonBlank(string value, string fallback)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return value;
            return fallback;
        }

        /// <summary>
        /// Set only by the static constructor and read by GetLocalizedText; being readonly, it
        /// cannot be switched at run time.
        /// </summary>
        private static readonly LanguageFlag currentLanguage;
    }
}
