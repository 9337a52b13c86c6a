/*
 * Wraps calls to the org.freedesktop.timedate1 D-Bus interface, reached through ITimeDate1, in
 * extension methods, and converts between the DeviceTimeZone enum and time zone name strings. The
 * getters read named properties through GetAsync. The setters forward to ITimeDate1's own
 * multi-argument methods with their trailing flags fixed to false. Two private static lookup
 * tables hold the enum-to-string and string-to-enum mappings; the second is built from the first
 * during type initialization, and nothing in the class changes either one afterwards. To read the
 * zone, a caller goes GetTimezoneAsync then ToTimeZone; to change it, FromTimeZone then
 * SetTimezoneAsync.
 */
using RenvoNix.Network.DateTimeContext.DBus;
using System;
using QUALETRO.Types;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace RenvoNix.Network.DateTimeContext
{
    /// <summary>
    /// Extensions to provide object methods to the DBus calls of the schema: org.freedesktop.timedate1
    /// </summary>
    public static class TimeDate1Extensions
    {
        /// <summary>
        /// Gets the base timestamp from January 1st, 1970
        /// </summary>
        /// <remarks>This is required in the call to SetTime</remarks>
        public static readonly DateTime SetTimeEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Set the time to a Date time object
        /// </summary>
        public static Task SetTimeAsync(this ITimeDate1 intf, DateTime newTime)
        {
            // Subtracting the Unix epoch gives a TimeSpan. Because the cast binds before the
            // multiplication, TotalMilliseconds is truncated to a whole long first and the product
            // is microseconds in whole-millisecond steps. Example: 2000-01-01 00:00:00.0007 UTC
            // gives 946,684,800,000.7 ms, truncated to 946,684,800,000, then times 1000 gives
            // 946,684,800,000,000 µs. DateTime subtraction ignores Kind, so newTime must already
            // be UTC, because a Local value is used as if it were UTC. Times before 1970 give a
            // negative count. Both flags are false, which in timedate1's SetTime means an absolute
            // time with no interactive authorization.
            return intf.SetTimeAsync((long)(newTime - SetTimeEpoch).TotalMilliseconds * 1000, false, false);
        }

        /// <summary>
        /// Reads the timedate1 Timezone property instead of calling a method. The property name is
        /// passed as a literal and must match the D-Bus property name exactly, including case. The
        /// returned name is the form ToTimeZone expects, but any name that is not in the table
        /// below becomes DeviceTimeZone.Unknown there, so callers that need the raw name should
        /// keep the string rather than the enum.
        /// </summary>
        public static Task<string> GetTimezoneAsync(this ITimeDate1 intf)
        {
            // The type argument string fixes the expected property type. The value is passed back
            // as received, with no trimming, case folding or validation, so a name that differs
            // from a table entry in any character will not be recognised by ToTimeZone.
            return intf.GetAsync<string>("Timezone");
        }

        /// <summary>
        /// Sets the system time zone from a zone name string, such as the values FromTimeZone
        /// produces. The name is forwarded exactly as given, and nothing here checks it against the
        /// lookup table, so an unlisted or misspelled name reaches the service unchanged. To set
        /// the zone from the enum, pass the enum through FromTimeZone first.
        /// </summary>
        public static Task SetTimezoneAsync(this ITimeDate1 intf, string timeZoneStr)
        {
            // The second argument is the timedate1 interactive flag. Passing false means the call
            // does not ask for an interactive authorization prompt, which matches the other
            // setters in this class.
            return intf.SetTimezoneAsync(timeZoneStr, false);
        }

        /// <summary>
        /// Reads the NTP property, the setting that says whether network time synchronization is
        /// turned on. It reports only the setting; whether the clock has actually been synchronized
        /// is a separate property, read by GetNTPSynchronizedAsync. The two can differ, for example
        /// right after synchronization is enabled.
        /// </summary>
        public static Task<bool> GetNTPAsync(this ITimeDate1 intf)
        {
            // The literal property name is case-sensitive, and the type argument bool must match
            // the property's D-Bus type for the read to succeed.
            return intf.GetAsync<bool>("NTP");
        }

        /// <summary>
        /// Turns network time synchronization on or off by forwarding the value to
        /// ITimeDate1.SetNTPAsync. A later GetNTPAsync reads the same setting back, while
        /// GetNTPSynchronizedAsync reports whether synchronization has taken effect.
        /// </summary>
        public static Task SetNTPAsync(this ITimeDate1 intf, bool value)
        {
            // false is passed as the interactive flag. Every setter in this class passes false for
            // its trailing flags, so none of them requests an authorization prompt.
            return intf.SetNTPAsync(value, false);
        }

        /// <summary>
        /// Reads NTPSynchronized, which reports whether the clock is currently synchronized, unlike
        /// the NTP property, which only says that synchronization is enabled. Only a getter is
        /// offered here for it, because the value comes from the service's state, not from a
        /// request by the caller.
        /// </summary>
        public static Task<bool> GetNTPSynchronizedAsync(this ITimeDate1 intf)
        {
            // As with the other getters, the property name is a case-sensitive literal and the
            // bool type argument must match the property's D-Bus type.
            return intf.GetAsync<bool>("NTPSynchronized");
        }

        /// <summary>
        /// Forward table from each listed DeviceTimeZone to its time zone database name, with
        /// Unknown mapped to the marker n/a and UTC to plain UTC. The names cannot be derived from
        /// the enum member names by replacing underscores: America_Argentina_Buenos_Aires becomes
        /// America/Argentina/Buenos_Aires and keeps one underscore, while Africa_Porto_Novo becomes
        /// Africa/Porto-Novo with a hyphen. Keys must stay unique because the collection
        /// initializer calls Add. Values must stay unique because the inverse table is built from
        /// them. A duplicate of either throws during type initialization, and every member of this
        /// class then fails.
        /// </summary>
        private static readonly IDictionary<DeviceTimeZone, string> TimeZoneStrDictionary = new Dictionary<DeviceTimeZone, string>
        {
	        { DeviceTimeZone.Unknown, "n/a" },
            { DeviceTimeZone.Africa_Abidjan, "Africa/Abidjan" },
            { DeviceTimeZone.Africa_Accra, "Africa/Accra" },
            { DeviceTimeZone.Africa_Addis_Ababa, "Africa/Addis_Ababa" },
            { DeviceTimeZone.Africa_Algiers, "Africa/Algiers" },
            { DeviceTimeZone.Africa_Asmara, "Africa/Asmara" },
            { DeviceTimeZone.Africa_Bamako, "Africa/Bamako" },
            { DeviceTimeZone.Africa_Bangui, "Africa/Bangui" },
            { DeviceTimeZone.Africa_Banjul, "Africa/Banjul" },
            { DeviceTimeZone.Africa_Bissau, "Africa/Bissau" },
            { DeviceTimeZone.Africa_Blantyre, "Africa/Blantyre" },
            { DeviceTimeZone.Africa_Brazzaville, "Africa/Brazzaville" },
            { DeviceTimeZone.Africa_Bujumbura, "Africa/Bujumbura" },
            { DeviceTimeZone.Africa_Cairo, "Africa/Cairo" },
            { DeviceTimeZone.Africa_Casablanca, "Africa/Casablanca" },
            { DeviceTimeZone.Africa_Ceuta, "Africa/Ceuta" },
            { DeviceTimeZone.Africa_Conakry, "Africa/Conakry" },
            { DeviceTimeZone.Africa_Dakar, "Africa/Dakar" },
            { DeviceTimeZone.Africa_Dar_es_Salaam, "Africa/Dar_es_Salaam" },
            { DeviceTimeZone.Africa_Djibouti, "Africa/Djibouti" },
            { DeviceTimeZone.Africa_Douala, "Africa/Douala" },
            { DeviceTimeZone.Africa_El_Aaiun, "Africa/El_Aaiun" },
            { DeviceTimeZone.Africa_Freetown, "Africa/Freetown" },
            { DeviceTimeZone.Africa_Gaborone, "Africa/Gaborone" },
            { DeviceTimeZone.Africa_Harare, "Africa/Harare" },
            { DeviceTimeZone.Africa_Johannesburg, "Africa/Johannesburg" },
            { DeviceTimeZone.Africa_Juba, "Africa/Juba" },
            { DeviceTimeZone.Africa_Kampala, "Africa/Kampala" },
            { DeviceTimeZone.Africa_Khartoum, "Africa/Khartoum" },
            { DeviceTimeZone.Africa_Kigali, "Africa/Kigali" },
            { DeviceTimeZone.Africa_Kinshasa, "Africa/Kinshasa" },
            { DeviceTimeZone.Africa_Lagos, "Africa/Lagos" },
            { DeviceTimeZone.Africa_Libreville, "Africa/Libreville" },
            { DeviceTimeZone.Africa_Lome, "Africa/Lome" },
            { DeviceTimeZone.Africa_Luanda, "Africa/Luanda" },
            { DeviceTimeZone.Africa_Lubumbashi, "Africa/Lubumbashi" },
            { DeviceTimeZone.Africa_Lusaka, "Africa/Lusaka" },
            { DeviceTimeZone.Africa_Malabo, "Africa/Malabo" },
            { DeviceTimeZone.Africa_Maputo, "Africa/Maputo" },
            { DeviceTimeZone.Africa_Maseru, "Africa/Maseru" },
            { DeviceTimeZone.Africa_Mbabane, "Africa/Mbabane" },
            { DeviceTimeZone.Africa_Mogadishu, "Africa/Mogadishu" },
            { DeviceTimeZone.Africa_Monrovia, "Africa/Monrovia" },
            { DeviceTimeZone.Africa_Nairobi, "Africa/Nairobi" },
            { DeviceTimeZone.Africa_Ndjamena, "Africa/Ndjamena" },
            { DeviceTimeZone.Africa_Niamey, "Africa/Niamey" },
            { DeviceTimeZone.Africa_Nouakchott, "Africa/Nouakchott" },
            { DeviceTimeZone.Africa_Ouagadougou, "Africa/Ouagadougou" },
            { DeviceTimeZone.Africa_Porto_Novo, "Africa/Porto-Novo" },
            { DeviceTimeZone.Africa_Sao_Tome, "Africa/Sao_Tome" },
            { DeviceTimeZone.Africa_Tripoli, "Africa/Tripoli" },
            { DeviceTimeZone.Africa_Tunis, "Africa/Tunis" },
            { DeviceTimeZone.Africa_Windhoek, "Africa/Windhoek" },
            { DeviceTimeZone.America_Adak, "America/Adak" },
            { DeviceTimeZone.America_Anchorage, "America/Anchorage" },
            { DeviceTimeZone.America_Anguilla, "America/Anguilla" },
            { DeviceTimeZone.America_Antigua, "America/Antigua" },
            { DeviceTimeZone.America_Araguaina, "America/Araguaina" },
            { DeviceTimeZone.America_Argentina_Buenos_Aires, "America/Argentina/Buenos_Aires" },
            { DeviceTimeZone.America_Argentina_Catamarca, "America/Argentina/Catamarca" },
            { DeviceTimeZone.America_Argentina_Cordoba, "America/Argentina/Cordoba" },
            { DeviceTimeZone.America_Argentina_Jujuy, "America/Argentina/Jujuy" },
            { DeviceTimeZone.America_Argentina_La_Rioja, "America/Argentina/La_Rioja" },
            { DeviceTimeZone.America_Argentina_Mendoza, "America/Argentina/Mendoza" },
            { DeviceTimeZone.America_Argentina_Rio_Gallegos, "America/Argentina/Rio_Gallegos" },
            { DeviceTimeZone.America_Argentina_Salta, "America/Argentina/Salta" },
            { DeviceTimeZone.America_Argentina_San_Juan, "America/Argentina/San_Juan" },
            { DeviceTimeZone.America_Argentina_San_Luis, "America/Argentina/San_Luis" },
            { DeviceTimeZone.America_Argentina_Tucuman, "America/Argentina/Tucuman" },
            { DeviceTimeZone.America_Argentina_Ushuaia, "America/Argentina/Ushuaia" },
            { DeviceTimeZone.America_Aruba, "America/Aruba" },
            { DeviceTimeZone.America_Asuncion, "America/Asuncion" },
            { DeviceTimeZone.America_Atikokan, "America/Atikokan" },
            { DeviceTimeZone.America_Bahia, "America/Bahia" },
            { DeviceTimeZone.America_Bahia_Banderas, "America/Bahia_Banderas" },
            { DeviceTimeZone.America_Barbados, "America/Barbados" },
            { DeviceTimeZone.America_Belem, "America/Belem" },
            { DeviceTimeZone.America_Belize, "America/Belize" },
            { DeviceTimeZone.America_Blanc_Sablon, "America/Blanc-Sablon" },
            { DeviceTimeZone.America_Boa_Vista, "America/Boa_Vista" },
            { DeviceTimeZone.America_Bogota, "America/Bogota" },
            { DeviceTimeZone.America_Boise, "America/Boise" },
            { DeviceTimeZone.America_Cambridge_Bay, "America/Cambridge_Bay" },
            { DeviceTimeZone.America_Campo_Grande, "America/Campo_Grande" },
            { DeviceTimeZone.America_Cancun, "America/Cancun" },
            { DeviceTimeZone.America_Caracas, "America/Caracas" },
            { DeviceTimeZone.America_Cayenne, "America/Cayenne" },
            { DeviceTimeZone.America_Cayman, "America/Cayman" },
            { DeviceTimeZone.America_Chicago, "America/Chicago" },
            { DeviceTimeZone.America_Chihuahua, "America/Chihuahua" },
            { DeviceTimeZone.America_Costa_Rica, "America/Costa_Rica" },
            { DeviceTimeZone.America_Creston, "America/Creston" },
            { DeviceTimeZone.America_Cuiaba, "America/Cuiaba" },
            { DeviceTimeZone.America_Curacao, "America/Curacao" },
            { DeviceTimeZone.America_Danmarkshavn, "America/Danmarkshavn" },
            { DeviceTimeZone.America_Dawson, "America/Dawson" },
            { DeviceTimeZone.America_Dawson_Creek, "America/Dawson_Creek" },
            { DeviceTimeZone.America_Denver, "America/Denver" },
            { DeviceTimeZone.America_Detroit, "America/Detroit" },
            { DeviceTimeZone.America_Dominica, "America/Dominica" },
            { DeviceTimeZone.America_Edmonton, "America/Edmonton" },
            { DeviceTimeZone.America_Eirunepe, "America/Eirunepe" },
            { DeviceTimeZone.America_El_Salvador, "America/El_Salvador" },
            { DeviceTimeZone.America_Fort_Nelson, "America/Fort_Nelson" },
            { DeviceTimeZone.America_Fortaleza, "America/Fortaleza" },
            { DeviceTimeZone.America_Glace_Bay, "America/Glace_Bay" },
            { DeviceTimeZone.America_Godthab, "America/Godthab" },
            { DeviceTimeZone.America_Goose_Bay, "America/Goose_Bay" },
            { DeviceTimeZone.America_Grand_Turk, "America/Grand_Turk" },
            { DeviceTimeZone.America_Grenada, "America/Grenada" },
            { DeviceTimeZone.America_Guadeloupe, "America/Guadeloupe" },
            { DeviceTimeZone.America_Guatemala, "America/Guatemala" },
            { DeviceTimeZone.America_Guayaquil, "America/Guayaquil" },
            { DeviceTimeZone.America_Guyana, "America/Guyana" },
            { DeviceTimeZone.America_Halifax, "America/Halifax" },
            { DeviceTimeZone.America_Havana, "America/Havana" },
            { DeviceTimeZone.America_Hermosillo, "America/Hermosillo" },
            { DeviceTimeZone.America_Indiana_Indianapolis, "America/Indiana/Indianapolis" },
            { DeviceTimeZone.America_Indiana_Knox, "America/Indiana/Knox" },
            { DeviceTimeZone.America_Indiana_Marengo, "America/Indiana/Marengo" },
            { DeviceTimeZone.America_Indiana_Petersburg, "America/Indiana/Petersburg" },
            { DeviceTimeZone.America_Indiana_Tell_City, "America/Indiana/Tell_City" },
            { DeviceTimeZone.America_Indiana_Vevay, "America/Indiana/Vevay" },
            { DeviceTimeZone.America_Indiana_Vincennes, "America/Indiana/Vincennes" },
            { DeviceTimeZone.America_Indiana_Winamac, "America/Indiana/Winamac" },
            { DeviceTimeZone.America_Inuvik, "America/Inuvik" },
            { DeviceTimeZone.America_Iqaluit, "America/Iqaluit" },
            { DeviceTimeZone.America_Jamaica, "America/Jamaica" },
            { DeviceTimeZone.America_Juneau, "America/Juneau" },
            { DeviceTimeZone.America_Kentucky_Louisville, "America/Kentucky/Louisville" },
            { DeviceTimeZone.America_Kentucky_Monticello, "America/Kentucky/Monticello" },
            { DeviceTimeZone.America_Kralendijk, "America/Kralendijk" },
            { DeviceTimeZone.America_La_Paz, "America/La_Paz" },
            { DeviceTimeZone.America_Lima, "America/Lima" },
            { DeviceTimeZone.America_Los_Angeles, "America/Los_Angeles" },
            { DeviceTimeZone.America_Lower_Princes, "America/Lower_Princes" },
            { DeviceTimeZone.America_Maceio, "America/Maceio" },
            { DeviceTimeZone.America_Managua, "America/Managua" },
            { DeviceTimeZone.America_Manaus, "America/Manaus" },
            { DeviceTimeZone.America_Marigot, "America/Marigot" },
            { DeviceTimeZone.America_Martinique, "America/Martinique" },
            { DeviceTimeZone.America_Matamoros, "America/Matamoros" },
            { DeviceTimeZone.America_Mazatlan, "America/Mazatlan" },
            { DeviceTimeZone.America_Menominee, "America/Menominee" },
            { DeviceTimeZone.America_Merida, "America/Merida" },
            { DeviceTimeZone.America_Metlakatla, "America/Metlakatla" },
            { DeviceTimeZone.America_Mexico_City, "America/Mexico_City" },
            { DeviceTimeZone.America_Miquelon, "America/Miquelon" },
            { DeviceTimeZone.America_Moncton, "America/Moncton" },
            { DeviceTimeZone.America_Monterrey, "America/Monterrey" },
            { DeviceTimeZone.America_Montevideo, "America/Montevideo" },
            { DeviceTimeZone.America_Montserrat, "America/Montserrat" },
            { DeviceTimeZone.America_Nassau, "America/Nassau" },
            { DeviceTimeZone.America_New_York, "America/New_York" },
            { DeviceTimeZone.America_Nipigon, "America/Nipigon" },
            { DeviceTimeZone.America_Nome, "America/Nome" },
            { DeviceTimeZone.America_Noronha, "America/Noronha" },
            { DeviceTimeZone.America_North_Dakota_Beulah, "America/North_Dakota/Beulah" },
            { DeviceTimeZone.America_North_Dakota_Center, "America/North_Dakota/Center" },
            { DeviceTimeZone.America_North_Dakota_New_Salem, "America/North_Dakota/New_Salem" },
            { DeviceTimeZone.America_Ojinaga, "America/Ojinaga" },
            { DeviceTimeZone.America_Panama, "America/Panama" },
            { DeviceTimeZone.America_Pangnirtung, "America/Pangnirtung" },
            { DeviceTimeZone.America_Paramaribo, "America/Paramaribo" },
            { DeviceTimeZone.America_Phoenix, "America/Phoenix" },
            { DeviceTimeZone.America_Port_au_Prince, "America/Port-au-Prince" },
            { DeviceTimeZone.America_Port_of_Spain, "America/Port_of_Spain" },
            { DeviceTimeZone.America_Porto_Velho, "America/Porto_Velho" },
            { DeviceTimeZone.America_Puerto_Rico, "America/Puerto_Rico" },
            { DeviceTimeZone.America_Rainy_River, "America/Rainy_River" },
            { DeviceTimeZone.America_Rankin_Inlet, "America/Rankin_Inlet" },
            { DeviceTimeZone.America_Recife, "America/Recife" },
            { DeviceTimeZone.America_Regina, "America/Regina" },
            { DeviceTimeZone.America_Resolute, "America/Resolute" },
            { DeviceTimeZone.America_Rio_Branco, "America/Rio_Branco" },
            { DeviceTimeZone.America_Santarem, "America/Santarem" },
            { DeviceTimeZone.America_Santiago, "America/Santiago" },
            { DeviceTimeZone.America_Santo_Domingo, "America/Santo_Domingo" },
            { DeviceTimeZone.America_Sao_Paulo, "America/Sao_Paulo" },
            { DeviceTimeZone.America_Scoresbysund, "America/Scoresbysund" },
            { DeviceTimeZone.America_Sitka, "America/Sitka" },
            { DeviceTimeZone.America_St_Barthelemy, "America/St_Barthelemy" },
            { DeviceTimeZone.America_St_Johns, "America/St_Johns" },
            { DeviceTimeZone.America_St_Kitts, "America/St_Kitts" },
            { DeviceTimeZone.America_St_Lucia, "America/St_Lucia" },
            { DeviceTimeZone.America_St_Thomas, "America/St_Thomas" },
            { DeviceTimeZone.America_St_Vincent, "America/St_Vincent" },
            { DeviceTimeZone.America_Swift_Current, "America/Swift_Current" },
            { DeviceTimeZone.America_Tegucigalpa, "America/Tegucigalpa" },
            { DeviceTimeZone.America_Thule, "America/Thule" },
            { DeviceTimeZone.America_Thunder_Bay, "America/Thunder_Bay" },
            { DeviceTimeZone.America_Tijuana, "America/Tijuana" },
            { DeviceTimeZone.America_Toronto, "America/Toronto" },
            { DeviceTimeZone.America_Tortola, "America/Tortola" },
            { DeviceTimeZone.America_Vancouver, "America/Vancouver" },
            { DeviceTimeZone.America_Whitehorse, "America/Whitehorse" },
            { DeviceTimeZone.America_Winnipeg, "America/Winnipeg" },
            { DeviceTimeZone.America_Yakutat, "America/Yakutat" },
            { DeviceTimeZone.America_Yellowknife, "America/Yellowknife" },
            { DeviceTimeZone.Antarctica_Casey, "Antarctica/Casey" },
            { DeviceTimeZone.Antarctica_Davis, "Antarctica/Davis" },
            { DeviceTimeZone.Antarctica_DumontDUrville, "Antarctica/DumontDUrville" },
            { DeviceTimeZone.Antarctica_Macquarie, "Antarctica/Macquarie" },
            { DeviceTimeZone.Antarctica_Mawson, "Antarctica/Mawson" },
            { DeviceTimeZone.Antarctica_McMurdo, "Antarctica/McMurdo" },
            { DeviceTimeZone.Antarctica_Palmer, "Antarctica/Palmer" },
            { DeviceTimeZone.Antarctica_Rothera, "Antarctica/Rothera" },
            { DeviceTimeZone.Antarctica_Syowa, "Antarctica/Syowa" },
            { DeviceTimeZone.Antarctica_Troll, "Antarctica/Troll" },
            { DeviceTimeZone.Antarctica_Vostok, "Antarctica/Vostok" },
            { DeviceTimeZone.Arctic_Longyearbyen, "Arctic/Longyearbyen" },
            { DeviceTimeZone.Asia_Aden, "Asia/Aden" },
            { DeviceTimeZone.Asia_Almaty, "Asia/Almaty" },
            { DeviceTimeZone.Asia_Amman, "Asia/Amman" },
            { DeviceTimeZone.Asia_Anadyr, "Asia/Anadyr" },
            { DeviceTimeZone.Asia_Aqtau, "Asia/Aqtau" },
            { DeviceTimeZone.Asia_Aqtobe, "Asia/Aqtobe" },
            { DeviceTimeZone.Asia_Ashgabat, "Asia/Ashgabat" },
            { DeviceTimeZone.Asia_Baghdad, "Asia/Baghdad" },
            { DeviceTimeZone.Asia_Bahrain, "Asia/Bahrain" },
            { DeviceTimeZone.Asia_Baku, "Asia/Baku" },
            { DeviceTimeZone.Asia_Bangkok, "Asia/Bangkok" },
            { DeviceTimeZone.Asia_Beirut, "Asia/Beirut" },
            { DeviceTimeZone.Asia_Bishkek, "Asia/Bishkek" },
            { DeviceTimeZone.Asia_Brunei, "Asia/Brunei" },
            { DeviceTimeZone.Asia_Chita, "Asia/Chita" },
            { DeviceTimeZone.Asia_Choibalsan, "Asia/Choibalsan" },
            { DeviceTimeZone.Asia_Colombo, "Asia/Colombo" },
            { DeviceTimeZone.Asia_Damascus, "Asia/Damascus" },
            { DeviceTimeZone.Asia_Dhaka, "Asia/Dhaka" },
            { DeviceTimeZone.Asia_Dili, "Asia/Dili" },
            { DeviceTimeZone.Asia_Dubai, "Asia/Dubai" },
            { DeviceTimeZone.Asia_Dushanbe, "Asia/Dushanbe" },
            { DeviceTimeZone.Asia_Gaza, "Asia/Gaza" },
            { DeviceTimeZone.Asia_Hebron, "Asia/Hebron" },
            { DeviceTimeZone.Asia_Ho_Chi_Minh, "Asia/Ho_Chi_Minh" },
            { DeviceTimeZone.Asia_Hong_Kong, "Asia/Hong_Kong" },
            { DeviceTimeZone.Asia_Hovd, "Asia/Hovd" },
            { DeviceTimeZone.Asia_Irkutsk, "Asia/Irkutsk" },
            { DeviceTimeZone.Asia_Jakarta, "Asia/Jakarta" },
            { DeviceTimeZone.Asia_Jayapura, "Asia/Jayapura" },
            { DeviceTimeZone.Asia_Jerusalem, "Asia/Jerusalem" },
            { DeviceTimeZone.Asia_Kabul, "Asia/Kabul" },
            { DeviceTimeZone.Asia_Kamchatka, "Asia/Kamchatka" },
            { DeviceTimeZone.Asia_Karachi, "Asia/Karachi" },
            { DeviceTimeZone.Asia_Kathmandu, "Asia/Kathmandu" },
            { DeviceTimeZone.Asia_Khandyga, "Asia/Khandyga" },
            { DeviceTimeZone.Asia_Kolkata, "Asia/Kolkata" },
            { DeviceTimeZone.Asia_Krasnoyarsk, "Asia/Krasnoyarsk" },
            { DeviceTimeZone.Asia_Kuala_Lumpur, "Asia/Kuala_Lumpur" },
            { DeviceTimeZone.Asia_Kuching, "Asia/Kuching" },
            { DeviceTimeZone.Asia_Kuwait, "Asia/Kuwait" },
            { DeviceTimeZone.Asia_Macau, "Asia/Macau" },
            { DeviceTimeZone.Asia_Magadan, "Asia/Magadan" },
            { DeviceTimeZone.Asia_Makassar, "Asia/Makassar" },
            { DeviceTimeZone.Asia_Manila, "Asia/Manila" },
            { DeviceTimeZone.Asia_Muscat, "Asia/Muscat" },
            { DeviceTimeZone.Asia_Nicosia, "Asia/Nicosia" },
            { DeviceTimeZone.Asia_Novokuznetsk, "Asia/Novokuznetsk" },
            { DeviceTimeZone.Asia_Novosibirsk, "Asia/Novosibirsk" },
            { DeviceTimeZone.Asia_Omsk, "Asia/Omsk" },
            { DeviceTimeZone.Asia_Oral, "Asia/Oral" },
            { DeviceTimeZone.Asia_Phnom_Penh, "Asia/Phnom_Penh" },
            { DeviceTimeZone.Asia_Pontianak, "Asia/Pontianak" },
            { DeviceTimeZone.Asia_Pyongyang, "Asia/Pyongyang" },
            { DeviceTimeZone.Asia_Qatar, "Asia/Qatar" },
            { DeviceTimeZone.Asia_Qyzylorda, "Asia/Qyzylorda" },
            { DeviceTimeZone.Asia_Rangoon, "Asia/Rangoon" },
            { DeviceTimeZone.Asia_Riyadh, "Asia/Riyadh" },
            { DeviceTimeZone.Asia_Sakhalin, "Asia/Sakhalin" },
            { DeviceTimeZone.Asia_Samarkand, "Asia/Samarkand" },
            { DeviceTimeZone.Asia_Seoul, "Asia/Seoul" },
            { DeviceTimeZone.Asia_Shanghai, "Asia/Shanghai" },
            { DeviceTimeZone.Asia_Singapore, "Asia/Singapore" },
            { DeviceTimeZone.Asia_Srednekolymsk, "Asia/Srednekolymsk" },
            { DeviceTimeZone.Asia_Taipei, "Asia/Taipei" },
            { DeviceTimeZone.Asia_Tashkent, "Asia/Tashkent" },
            { DeviceTimeZone.Asia_Tbilisi, "Asia/Tbilisi" },
            { DeviceTimeZone.Asia_Tehran, "Asia/Tehran" },
            { DeviceTimeZone.Asia_Thimphu, "Asia/Thimphu" },
            { DeviceTimeZone.Asia_Tokyo, "Asia/Tokyo" },
            { DeviceTimeZone.Asia_Ulaanbaatar, "Asia/Ulaanbaatar" },
            { DeviceTimeZone.Asia_Urumqi, "Asia/Urumqi" },
            { DeviceTimeZone.Asia_Ust_Nera, "Asia/Ust-Nera" },
            { DeviceTimeZone.Asia_Vientiane, "Asia/Vientiane" },
            { DeviceTimeZone.Asia_Vladivostok, "Asia/Vladivostok" },
            { DeviceTimeZone.Asia_Yakutsk, "Asia/Yakutsk" },
            { DeviceTimeZone.Asia_Yekaterinburg, "Asia/Yekaterinburg" },
            { DeviceTimeZone.Asia_Yerevan, "Asia/Yerevan" },
            { DeviceTimeZone.Atlantic_Azores, "Atlantic/Azores" },
            { DeviceTimeZone.Atlantic_Bermuda, "Atlantic/Bermuda" },
            { DeviceTimeZone.Atlantic_Canary, "Atlantic/Canary" },
            { DeviceTimeZone.Atlantic_Cape_Verde, "Atlantic/Cape_Verde" },
            { DeviceTimeZone.Atlantic_Faroe, "Atlantic/Faroe" },
            { DeviceTimeZone.Atlantic_Madeira, "Atlantic/Madeira" },
            { DeviceTimeZone.Atlantic_Reykjavik, "Atlantic/Reykjavik" },
            { DeviceTimeZone.Atlantic_South_Georgia, "Atlantic/South_Georgia" },
            { DeviceTimeZone.Atlantic_St_Helena, "Atlantic/St_Helena" },
            { DeviceTimeZone.Atlantic_Stanley, "Atlantic/Stanley" },
            { DeviceTimeZone.Australia_Adelaide, "Australia/Adelaide" },
            { DeviceTimeZone.Australia_Brisbane, "Australia/Brisbane" },
            { DeviceTimeZone.Australia_Broken_Hill, "Australia/Broken_Hill" },
            { DeviceTimeZone.Australia_Currie, "Australia/Currie" },
            { DeviceTimeZone.Australia_Darwin, "Australia/Darwin" },
            { DeviceTimeZone.Australia_Eucla, "Australia/Eucla" },
            { DeviceTimeZone.Australia_Hobart, "Australia/Hobart" },
            { DeviceTimeZone.Australia_Lindeman, "Australia/Lindeman" },
            { DeviceTimeZone.Australia_Lord_Howe, "Australia/Lord_Howe" },
            { DeviceTimeZone.Australia_Melbourne, "Australia/Melbourne" },
            { DeviceTimeZone.Australia_Perth, "Australia/Perth" },
            { DeviceTimeZone.Australia_Sydney, "Australia/Sydney" },
            { DeviceTimeZone.Europe_Amsterdam, "Europe/Amsterdam" },
            { DeviceTimeZone.Europe_Andorra, "Europe/Andorra" },
            { DeviceTimeZone.Europe_Athens, "Europe/Athens" },
            { DeviceTimeZone.Europe_Belgrade, "Europe/Belgrade" },
            { DeviceTimeZone.Europe_Berlin, "Europe/Berlin" },
            { DeviceTimeZone.Europe_Bratislava, "Europe/Bratislava" },
            { DeviceTimeZone.Europe_Brussels, "Europe/Brussels" },
            { DeviceTimeZone.Europe_Bucharest, "Europe/Bucharest" },
            { DeviceTimeZone.Europe_Budapest, "Europe/Budapest" },
            { DeviceTimeZone.Europe_Busingen, "Europe/Busingen" },
            { DeviceTimeZone.Europe_Chisinau, "Europe/Chisinau" },
            { DeviceTimeZone.Europe_Copenhagen, "Europe/Copenhagen" },
            { DeviceTimeZone.Europe_Dublin, "Europe/Dublin" },
            { DeviceTimeZone.Europe_Gibraltar, "Europe/Gibraltar" },
            { DeviceTimeZone.Europe_Guernsey, "Europe/Guernsey" },
            { DeviceTimeZone.Europe_Helsinki, "Europe/Helsinki" },
            { DeviceTimeZone.Europe_Isle_of_Man, "Europe/Isle_of_Man" },
            { DeviceTimeZone.Europe_Istanbul, "Europe/Istanbul" },
            { DeviceTimeZone.Europe_Jersey, "Europe/Jersey" },
            { DeviceTimeZone.Europe_Kaliningrad, "Europe/Kaliningrad" },
            { DeviceTimeZone.Europe_Kiev, "Europe/Kiev" },
            { DeviceTimeZone.Europe_Lisbon, "Europe/Lisbon" },
            { DeviceTimeZone.Europe_Ljubljana, "Europe/Ljubljana" },
            { DeviceTimeZone.Europe_London, "Europe/London" },
            { DeviceTimeZone.Europe_Luxembourg, "Europe/Luxembourg" },
            { DeviceTimeZone.Europe_Madrid, "Europe/Madrid" },
            { DeviceTimeZone.Europe_Malta, "Europe/Malta" },
            { DeviceTimeZone.Europe_Mariehamn, "Europe/Mariehamn" },
            { DeviceTimeZone.Europe_Minsk, "Europe/Minsk" },
            { DeviceTimeZone.Europe_Monaco, "Europe/Monaco" },
            { DeviceTimeZone.Europe_Moscow, "Europe/Moscow" },
            { DeviceTimeZone.Europe_Oslo, "Europe/Oslo" },
            { DeviceTimeZone.Europe_Paris, "Europe/Paris" },
            { DeviceTimeZone.Europe_Podgorica, "Europe/Podgorica" },
            { DeviceTimeZone.Europe_Prague, "Europe/Prague" },
            { DeviceTimeZone.Europe_Riga, "Europe/Riga" },
            { DeviceTimeZone.Europe_Rome, "Europe/Rome" },
            { DeviceTimeZone.Europe_Samara, "Europe/Samara" },
            { DeviceTimeZone.Europe_San_Marino, "Europe/San_Marino" },
            { DeviceTimeZone.Europe_Sarajevo, "Europe/Sarajevo" },
            { DeviceTimeZone.Europe_Simferopol, "Europe/Simferopol" },
            { DeviceTimeZone.Europe_Skopje, "Europe/Skopje" },
            { DeviceTimeZone.Europe_Sofia, "Europe/Sofia" },
            { DeviceTimeZone.Europe_Stockholm, "Europe/Stockholm" },
            { DeviceTimeZone.Europe_Tallinn, "Europe/Tallinn" },
            { DeviceTimeZone.Europe_Tirane, "Europe/Tirane" },
            { DeviceTimeZone.Europe_Uzhgorod, "Europe/Uzhgorod" },
            { DeviceTimeZone.Europe_Vaduz, "Europe/Vaduz" },
            { DeviceTimeZone.Europe_Vatican, "Europe/Vatican" },
            { DeviceTimeZone.Europe_Vienna, "Europe/Vienna" },
            { DeviceTimeZone.Europe_Vilnius, "Europe/Vilnius" },
            { DeviceTimeZone.Europe_Volgograd, "Europe/Volgograd" },
            { DeviceTimeZone.Europe_Warsaw, "Europe/Warsaw" },
            { DeviceTimeZone.Europe_Zagreb, "Europe/Zagreb" },
            { DeviceTimeZone.Europe_Zaporozhye, "Europe/Zaporozhye" },
            { DeviceTimeZone.Europe_Zurich, "Europe/Zurich" },
            { DeviceTimeZone.Indian_Antananarivo, "Indian/Antananarivo" },
            { DeviceTimeZone.Indian_Chagos, "Indian/Chagos" },
            { DeviceTimeZone.Indian_Christmas, "Indian/Christmas" },
            { DeviceTimeZone.Indian_Cocos, "Indian/Cocos" },
            { DeviceTimeZone.Indian_Comoro, "Indian/Comoro" },
            { DeviceTimeZone.Indian_Kerguelen, "Indian/Kerguelen" },
            { DeviceTimeZone.Indian_Mahe, "Indian/Mahe" },
            { DeviceTimeZone.Indian_Maldives, "Indian/Maldives" },
            { DeviceTimeZone.Indian_Mauritius, "Indian/Mauritius" },
            { DeviceTimeZone.Indian_Mayotte, "Indian/Mayotte" },
            { DeviceTimeZone.Indian_Reunion, "Indian/Reunion" },
            { DeviceTimeZone.Pacific_Apia, "Pacific/Apia" },
            { DeviceTimeZone.Pacific_Auckland, "Pacific/Auckland" },
            { DeviceTimeZone.Pacific_Bougainville, "Pacific/Bougainville" },
            { DeviceTimeZone.Pacific_Chatham, "Pacific/Chatham" },
            { DeviceTimeZone.Pacific_Chuuk, "Pacific/Chuuk" },
            { DeviceTimeZone.Pacific_Easter, "Pacific/Easter" },
            { DeviceTimeZone.Pacific_Efate, "Pacific/Efate" },
            { DeviceTimeZone.Pacific_Enderbury, "Pacific/Enderbury" },
            { DeviceTimeZone.Pacific_Fakaofo, "Pacific/Fakaofo" },
            { DeviceTimeZone.Pacific_Fiji, "Pacific/Fiji" },
            { DeviceTimeZone.Pacific_Funafuti, "Pacific/Funafuti" },
            { DeviceTimeZone.Pacific_Galapagos, "Pacific/Galapagos" },
            { DeviceTimeZone.Pacific_Gambier, "Pacific/Gambier" },
            { DeviceTimeZone.Pacific_Guadalcanal, "Pacific/Guadalcanal" },
            { DeviceTimeZone.Pacific_Guam, "Pacific/Guam" },
            { DeviceTimeZone.Pacific_Honolulu, "Pacific/Honolulu" },
            { DeviceTimeZone.Pacific_Johnston, "Pacific/Johnston" },
            { DeviceTimeZone.Pacific_Kiritimati, "Pacific/Kiritimati" },
            { DeviceTimeZone.Pacific_Kosrae, "Pacific/Kosrae" },
            { DeviceTimeZone.Pacific_Kwajalein, "Pacific/Kwajalein" },
            { DeviceTimeZone.Pacific_Majuro, "Pacific/Majuro" },
            { DeviceTimeZone.Pacific_Marquesas, "Pacific/Marquesas" },
            { DeviceTimeZone.Pacific_Midway, "Pacific/Midway" },
            { DeviceTimeZone.Pacific_Nauru, "Pacific/Nauru" },
            { DeviceTimeZone.Pacific_Niue, "Pacific/Niue" },
            { DeviceTimeZone.Pacific_Norfolk, "Pacific/Norfolk" },
            { DeviceTimeZone.Pacific_Noumea, "Pacific/Noumea" },
            { DeviceTimeZone.Pacific_Pago_Pago, "Pacific/Pago_Pago" },
            { DeviceTimeZone.Pacific_Palau, "Pacific/Palau" },
            { DeviceTimeZone.Pacific_Pitcairn, "Pacific/Pitcairn" },
            { DeviceTimeZone.Pacific_Pohnpei, "Pacific/Pohnpei" },
            { DeviceTimeZone.Pacific_Port_Moresby, "Pacific/Port_Moresby" },
            { DeviceTimeZone.Pacific_Rarotonga, "Pacific/Rarotonga" },
            { DeviceTimeZone.Pacific_Saipan, "Pacific/Saipan" },
            { DeviceTimeZone.Pacific_Tahiti, "Pacific/Tahiti" },
            { DeviceTimeZone.Pacific_Tarawa, "Pacific/Tarawa" },
            { DeviceTimeZone.Pacific_Tongatapu, "Pacific/Tongatapu" },
            { DeviceTimeZone.Pacific_Wake, "Pacific/Wake" },
            { DeviceTimeZone.Pacific_Wallis, "Pacific/Wallis" },
            { DeviceTimeZone.UTC, "UTC" }
        };

      /// <summary>
      /// Inverse of TimeZoneStrDictionary, keyed by name. It depends on C# running static field
      /// initializers in textual order. If this field were moved above the forward table, it would
      /// read a null field and throw during type initialization. ToDictionary uses the default
      /// string comparer, so lookups are ordinal and case-sensitive. Because n/a is one of the
      /// forward table's values, it maps back to Unknown. A new zone needs only a new entry in the
      /// forward table, and this table picks it up automatically.
      /// </summary>
      private static readonly IDictionary<string, DeviceTimeZone> DeviceTimeZoneDictionary = TimeZoneStrDictionary.ToDictionary(kvp => kvp.Value, kvp => kvp.Key);


      /// <summary>
      /// Converts a time zone name, typically one returned by GetTimezoneAsync, to the enum. A name
      /// missing from the table maps to Unknown instead of throwing, so Unknown covers the explicit
      /// n/a marker as well as any unlisted or differently cased name. Example: Europe/Berlin gives
      /// Europe_Berlin, while Etc/UTC and europe/berlin both give Unknown, because only the exact
      /// name UTC is listed.
      /// </summary>
      public static DeviceTimeZone ToTimeZone(this string timeZoneStr)
        {
	        // TryGetValue returns false for a missing name rather than throwing. A null string is
	        // still rejected with ArgumentNullException by the dictionary, because null cannot be
	        // a key, so callers passing a possibly null property value must check it first.
	        if (!DeviceTimeZoneDictionary.TryGetValue(timeZoneStr, out var timeZone))
	        {
		        // After a failed lookup the out variable holds the enum's default value. Unknown
		        // is assigned explicitly instead of relying on that default, so the result does
		        // not depend on how the enum's members are numbered.
		        timeZone = DeviceTimeZone.Unknown;
	        }
	        // Each path returns a member of the enum: the table value on a hit, and Unknown
	        // otherwise.
	        return timeZone;
        }

        /// <summary>
        /// Converts the enum back to its name, the form SetTimezoneAsync forwards to the service.
        /// For each key of the table, FromTimeZone followed by ToTimeZone returns the original
        /// value. A value outside the table, such as a member missing from it or an integer cast to
        /// the enum, comes back as n/a and then reads back as Unknown.
        /// </summary>
        public static string FromTimeZone(this DeviceTimeZone timeZone)
        {
	        // The lookup uses the enum value as its key. Because an enum value cannot be null, the
	        // lookup can fail only for a value that the table does not list.
	        if (!TimeZoneStrDictionary.TryGetValue(timeZone, out var timeZoneStr))
	        {
		        // This is the same marker the table stores for Unknown. An unlisted value and
		        // Unknown therefore produce identical output and cannot be told apart afterwards,
		        // including after a round trip through ToTimeZone.
		        timeZoneStr = "n/a";
	        }
	        // The result is never null: it is either a value from the table or the n/a marker,
	        // both of which are non-null literals.
	        return timeZoneStr;
        }

    }
}
