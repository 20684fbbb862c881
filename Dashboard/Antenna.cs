/*
 * Wraps a shared Telemetry object to expose antenna readings and builds a fixed integer-to-integer
 * lookup table. Each property getter queries the Telemetry object every time it is read, so
 * results follow whatever that object holds at that moment rather than a copy taken at
 * construction. The table is filled once in the constructor, and nothing in this class changes it
 * afterwards.
 */
using System.Collections.Generic;

namespace Dashboard
{
    /// <summary>
    /// Holds no readings of its own; the Telemetry reference passed in is the single source for
    /// every property.
    /// </summary>
    public class Antenna
    {
        /// <summary>
        /// Maps each integer key from -50 to 150 inclusive, 201 entries in all, to a value, and
        /// values fall as keys rise. Reading a missing key through the indexer, such as 151 or -51,
        /// throws KeyNotFoundException, whereas TryGetValue returns false.
        /// </summary>
        private Dictionary<int, int> m_TempLookup;
        /// <summary>
        /// Stored as given with no null check, so a null argument only surfaces as a
        /// NullReferenceException when a property is first read.
        /// </summary>
        private Telemetry telemetry;

        /// <summary>
        /// Both temperature getters return the TelemetryValue for their index as it is, with no
        /// conversion through m_TempLookup.
        /// </summary>
        public TelemetryValue TemperatureA { get { return telemetry.Get(Telemetry.DataIndex.AntTempA); } }
        public TelemetryValue TemperatureB { get { return telemetry.Get(Telemetry.DataIndex.AntTempB); } }

        /// <summary>
        /// The four deploy getters differ only in the DataIndex they pass, and each call performs a
        /// fresh Get.
        /// </summary>
        public TelemetryValue Deploy1 { get { return telemetry.Get(Telemetry.DataIndex.AntDeploy1); } }
        public TelemetryValue Deploy2 { get { return telemetry.Get(Telemetry.DataIndex.AntDeploy2); } }
        public TelemetryValue Deploy3 { get { return telemetry.Get(Telemetry.DataIndex.AntDeploy3); } }
        public TelemetryValue Deploy4 { get { return telemetry.Get(Telemetry.DataIndex.AntDeploy4); } }

        /// <summary>
        /// The table is rebuilt on every construction, so each Antenna instance carries its own
        /// 201-entry dictionary.
        /// </summary>
        public Antenna(Telemetry telemetry)
        {
            this.telemetry = telemetry;
            // The dictionary must exist before the Add calls below. Dictionary.Add throws
            // ArgumentException on a repeated key, so each key may appear only once.
            m_TempLookup = new Dictionary<int, int>();

            // Keys ascend by one from -50. Values step down by roughly 9 per key here: -50 maps to
            // 2616 and -40 to 2522, a drop of 94 over ten keys.
            m_TempLookup.Add(-50, 2616);
            m_TempLookup.Add(-49, 2607);
            m_TempLookup.Add(-48, 2598);
            m_TempLookup.Add(-47, 2589);
            m_TempLookup.Add(-46, 2580);
            m_TempLookup.Add(-45, 2571);
            m_TempLookup.Add(-44, 2562);
            m_TempLookup.Add(-43, 2553);
            m_TempLookup.Add(-42, 2543);
            m_TempLookup.Add(-41, 2533);
            m_TempLookup.Add(-40, 2522);
            m_TempLookup.Add(-39, 2512);
            m_TempLookup.Add(-38, 2501);
            m_TempLookup.Add(-37, 2491);
            m_TempLookup.Add(-36, 2481);
            m_TempLookup.Add(-35, 2470);
            m_TempLookup.Add(-34, 2460);
            m_TempLookup.Add(-33, 2449);
            m_TempLookup.Add(-32, 2439);
            m_TempLookup.Add(-31, 2429);
            // -30 maps to 2418 and -20 to 2313, a fall of 105 over ten keys, so the step grows as
            // keys rise.
            m_TempLookup.Add(-30, 2418);
            m_TempLookup.Add(-29, 2408);
            m_TempLookup.Add(-28, 2397);
            m_TempLookup.Add(-27, 2387);
            m_TempLookup.Add(-26, 2376);
            m_TempLookup.Add(-25, 2366);
            m_TempLookup.Add(-24, 2355);
            m_TempLookup.Add(-23, 2345);
            m_TempLookup.Add(-22, 2334);
            m_TempLookup.Add(-21, 2324);
            m_TempLookup.Add(-20, 2313);
            m_TempLookup.Add(-19, 2302);
            m_TempLookup.Add(-18, 2292);
            m_TempLookup.Add(-17, 2281);
            m_TempLookup.Add(-16, 2271);
            m_TempLookup.Add(-15, 2260);
            m_TempLookup.Add(-14, 2250);
            m_TempLookup.Add(-13, 2239);
            m_TempLookup.Add(-12, 2228);
            m_TempLookup.Add(-11, 2218);
            m_TempLookup.Add(-10, 2207);
            m_TempLookup.Add(-9, 2197);
            m_TempLookup.Add(-8, 2186);
            m_TempLookup.Add(-7, 2175);
            m_TempLookup.Add(-6, 2164);
            m_TempLookup.Add(-5, 2154);
            m_TempLookup.Add(-4, 2143);
            m_TempLookup.Add(-3, 2132);
            m_TempLookup.Add(-2, 2122);
            m_TempLookup.Add(-1, 2111);
            // Key 0 maps to 2100. Around here the step is 10 to 11 per key: 10 maps to 1993, which
            // is 107 lower.
            m_TempLookup.Add(0, 2100);
            m_TempLookup.Add(1, 2089);
            m_TempLookup.Add(2, 2079);
            m_TempLookup.Add(3, 2068);
            m_TempLookup.Add(4, 2057);
            m_TempLookup.Add(5, 2047);
            m_TempLookup.Add(6, 2036);
            m_TempLookup.Add(7, 2025);
            m_TempLookup.Add(8, 2014);
            m_TempLookup.Add(9, 2004);
            m_TempLookup.Add(10, 1993);
            m_TempLookup.Add(11, 1982);
            m_TempLookup.Add(12, 1971);
            m_TempLookup.Add(13, 1961);
            m_TempLookup.Add(14, 1950);
            m_TempLookup.Add(15, 1939);
            m_TempLookup.Add(16, 1928);
            m_TempLookup.Add(17, 1918);
            m_TempLookup.Add(18, 1907);
            m_TempLookup.Add(19, 1896);
            m_TempLookup.Add(20, 1885);
            m_TempLookup.Add(21, 1874);
            m_TempLookup.Add(22, 1864);
            m_TempLookup.Add(23, 1853);
            m_TempLookup.Add(24, 1842);
            m_TempLookup.Add(25, 1831);
            m_TempLookup.Add(26, 1820);
            m_TempLookup.Add(27, 1810);
            m_TempLookup.Add(28, 1799);
            m_TempLookup.Add(29, 1788);
            m_TempLookup.Add(30, 1777);
            m_TempLookup.Add(31, 1766);
            m_TempLookup.Add(32, 1756);
            m_TempLookup.Add(33, 1745);
            m_TempLookup.Add(34, 1734);
            m_TempLookup.Add(35, 1723);
            m_TempLookup.Add(36, 1712);
            m_TempLookup.Add(37, 1701);
            m_TempLookup.Add(38, 1690);
            m_TempLookup.Add(39, 1679);
            m_TempLookup.Add(40, 1668);
            m_TempLookup.Add(41, 1657);
            m_TempLookup.Add(42, 1646);
            m_TempLookup.Add(43, 1635);
            m_TempLookup.Add(44, 1624);
            m_TempLookup.Add(45, 1613);
            m_TempLookup.Add(46, 1602);
            m_TempLookup.Add(47, 1591);
            m_TempLookup.Add(48, 1580);
            m_TempLookup.Add(49, 1569);
            // 50 maps to 1558 and 100 maps to 997, so the 50 keys between them drop by 561, about
            // 11.2 per key.
            m_TempLookup.Add(50, 1558);
            m_TempLookup.Add(51, 1547);
            m_TempLookup.Add(52, 1536);
            m_TempLookup.Add(53, 1525);
            m_TempLookup.Add(54, 1514);
            m_TempLookup.Add(55, 1503);
            m_TempLookup.Add(56, 1492);
            m_TempLookup.Add(57, 1481);
            m_TempLookup.Add(58, 1470);
            m_TempLookup.Add(59, 1459);
            // From here on some steps reach 12, as 60 falls to 61 from 1448 to 1436.
            m_TempLookup.Add(60, 1448);
            m_TempLookup.Add(61, 1436);
            m_TempLookup.Add(62, 1425);
            m_TempLookup.Add(63, 1414);
            m_TempLookup.Add(64, 1403);
            m_TempLookup.Add(65, 1391);
            m_TempLookup.Add(66, 1380);
            m_TempLookup.Add(67, 1369);
            m_TempLookup.Add(68, 1358);
            m_TempLookup.Add(69, 1346);
            m_TempLookup.Add(70, 1335);
            m_TempLookup.Add(71, 1324);
            m_TempLookup.Add(72, 1313);
            m_TempLookup.Add(73, 1301);
            m_TempLookup.Add(74, 1290);
            m_TempLookup.Add(75, 1279);
            m_TempLookup.Add(76, 1268);
            m_TempLookup.Add(77, 1257);
            m_TempLookup.Add(78, 1245);
            m_TempLookup.Add(79, 1234);
            m_TempLookup.Add(80, 1223);
            m_TempLookup.Add(81, 1212);
            m_TempLookup.Add(82, 1201);
            m_TempLookup.Add(83, 1189);
            m_TempLookup.Add(84, 1178);
            m_TempLookup.Add(85, 1167);
            m_TempLookup.Add(86, 1155);
            m_TempLookup.Add(87, 1144);
            m_TempLookup.Add(88, 1133);
            m_TempLookup.Add(89, 1122);
            m_TempLookup.Add(90, 1110);
            m_TempLookup.Add(91, 1099);
            m_TempLookup.Add(92, 1088);
            m_TempLookup.Add(93, 1076);
            m_TempLookup.Add(94, 1065);
            m_TempLookup.Add(95, 1054);
            m_TempLookup.Add(96, 1042);
            m_TempLookup.Add(97, 1031);
            m_TempLookup.Add(98, 1020);
            m_TempLookup.Add(99, 1008);
            // From key 100 onward, values fall below 1000, so all later entries hold three-digit
            // values.
            m_TempLookup.Add(100, 997);
            m_TempLookup.Add(101, 986);
            m_TempLookup.Add(102, 974);
            m_TempLookup.Add(103, 963);
            m_TempLookup.Add(104, 951);
            m_TempLookup.Add(105, 940);
            m_TempLookup.Add(106, 929);
            m_TempLookup.Add(107, 917);
            m_TempLookup.Add(108, 906);
            m_TempLookup.Add(109, 895);
            m_TempLookup.Add(110, 883);
            m_TempLookup.Add(111, 872);
            m_TempLookup.Add(112, 860);
            m_TempLookup.Add(113, 849);
            m_TempLookup.Add(114, 837);
            m_TempLookup.Add(115, 826);
            m_TempLookup.Add(116, 814);
            m_TempLookup.Add(117, 803);
            m_TempLookup.Add(118, 791);
            m_TempLookup.Add(119, 780);
            m_TempLookup.Add(120, 769);
            m_TempLookup.Add(121, 757);
            m_TempLookup.Add(122, 745);
            m_TempLookup.Add(123, 734);
            m_TempLookup.Add(124, 722);
            m_TempLookup.Add(125, 711);
            m_TempLookup.Add(126, 699);
            m_TempLookup.Add(127, 688);
            m_TempLookup.Add(128, 676);
            m_TempLookup.Add(129, 665);
            m_TempLookup.Add(130, 653);
            m_TempLookup.Add(131, 642);
            m_TempLookup.Add(132, 630);
            m_TempLookup.Add(133, 618);
            m_TempLookup.Add(134, 607);
            m_TempLookup.Add(135, 595);
            m_TempLookup.Add(136, 584);
            m_TempLookup.Add(137, 572);
            m_TempLookup.Add(138, 560);
            m_TempLookup.Add(139, 549);
            // Near the top the step widens to 11 or 12 per key: 140 maps to 537 and 150 to 420, a
            // drop of 117 over ten keys.
            m_TempLookup.Add(140, 537);
            m_TempLookup.Add(141, 525);
            m_TempLookup.Add(142, 514);
            m_TempLookup.Add(143, 502);
            m_TempLookup.Add(144, 490);
            m_TempLookup.Add(145, 479);
            m_TempLookup.Add(146, 467);
            m_TempLookup.Add(147, 455);
            m_TempLookup.Add(148, 443);
            m_TempLookup.Add(149, 432);
            // Last entry: key 150 is the upper bound, and nothing above it is added.
            m_TempLookup.Add(150, 420);
        }
    }
}
