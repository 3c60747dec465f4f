// Stand-in for the ERP's stock voucher component (ProgID USERPCO.VoucherCO), what approving a transfer (12) or a shape change (15)
// writes besides: an other-out voucher (RdRecord09/rdrecords09) and an other-in voucher (RdRecord08/rdrecords08) of its lines, one a
// warehouse, unapproved, with cBusCode the voucher's code; unapproving the voucher takes them back while none of them is approved.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SqlServerStandIn;

namespace USERPCO
{
    public partial class VoucherCO
    {
        /// <summary>One side of what an approval writes: the other-out (09) or other-in (08) voucher and the select of its lines.</summary>
        class StockSide
        {
            public string Type, Source, BusType, Lines;
            /// <summary>The second '?' of Lines (after the voucher id), when it has one.</summary>
            public object Filter;
        }

        /// <summary>
        /// Per voucher type, the vouchers its approval writes. Each Lines select names its columns as the other-in/out voucher's:
        /// those before cinvcode go to the head (one head for each distinct set of them), cinvcode and those after to the lines.
        /// </summary>
        static readonly Dictionary<string, StockSide[]> StockSides = new Dictionary<string, StockSide[]>
        {
            { "12", new[] {
                new StockSide { Type = "09", Source = "调拨", BusType = "调拨出库", Lines = TransferLines("cowhcode", "cordcode", "codepcode", "coutposcode") },
                new StockSide { Type = "08", Source = "调拨", BusType = "调拨入库", Lines = TransferLines("ciwhcode", "cirdcode", "cidepcode", "cinposcode") } } },
            { "15", new[] {
                new StockSide { Type = "09", Source = "形态转换", BusType = "转换出库", Lines = AssemLines("cORdCode"), Filter = "转换前" },
                new StockSide { Type = "08", Source = "形态转换", BusType = "转换入库", Lines = AssemLines("cIRdCode"), Filter = "转换后" } } },
        };

        static string TransferLines(string warehouse, string rdCode, string department, string position)
        {
            return "SELECT h.ctvcode AS cbuscode, h." + warehouse + " AS cwhcode, h." + rdCode + " AS crdcode, h." + department + " AS cdepcode,"
                + " h.cpersoncode AS cpersoncode, h.dtvdate AS ddate, h.ctvmemo AS cmemo,"
                + " b.cinvcode AS cinvcode, b.itvquantity AS iquantity, b.itvnum AS inum, b.iinvexchrate AS iinvexchrate, b.ctvbatch AS cbatch,"
                + " b.cassunit AS cassunit, b." + position + " AS cposition, b.cfree1 AS cfree1, b.cfree2 AS cfree2, b.dmadedate AS dmadedate,"
                + " b.irowno AS irowno, b.autoid AS itrids"
                + " FROM TransVouch h LEFT JOIN TransVouchs b ON b.id = h.id WHERE h.id = ? ORDER BY b.irowno, b.autoid";
        }

        static string AssemLines(string rdCode)
        {
            return "SELECT h.cAVCode AS cbuscode, b.cWhCode AS cwhcode, h." + rdCode + " AS crdcode, h.cDepCode AS cdepcode,"
                + " h.cPersonCode AS cpersoncode, h.dAVDate AS ddate, h.cAVMemo AS cmemo,"
                + " b.cInvCode AS cinvcode, b.iAVQuantity AS iquantity, b.iAVNum AS inum, b.cAVBatch AS cbatch, b.cAssUnit AS cassunit,"
                + " b.cPosition AS cposition, b.cFree1 AS cfree1, b.cFree2 AS cfree2, b.dMadeDate AS dmadedate, b.irowno AS irowno"
                + " FROM AssemVouch h INNER JOIN AssemVouchs b ON b.ID = h.ID WHERE h.ID = ? AND b.bAVType = ? ORDER BY b.irowno, b.autoID";
        }

        /// <summary>Writes the other-out and other-in vouchers of an approved transfer or shape change (other types: nothing).</summary>
        static void WriteStockVouchers(StandInConnection con, U8Login.clsLogin login, string sVouchType, int id)
        {
            StockSide[] sides;
            if (!StockSides.TryGetValue(sVouchType, out sides))
                return;
            foreach (StockSide side in sides)
            {
                ResultSet lines = side.Filter == null ? con.Execute(side.Lines, id)[0] : con.Execute(side.Lines, id, side.Filter)[0];
                List<string> names = lines.Columns.Select(c => c.Name).ToList();
                int headCount = names.IndexOf("cinvcode");
                string head = "RdRecord" + side.Type, body = "rdrecords" + side.Type;
                foreach (var voucher in lines.Rows.GroupBy(r => string.Join("\u0001", r.Take(headCount).Select(ApprovalText))))
                {
                    long headId = StockNextKey(con, head, "id");
                    string code = headId.ToString(CultureInfo.InvariantCulture).PadLeft(10, '0');
                    while (Convert.ToInt64(con.Execute("SELECT COUNT(*) FROM " + head + " WHERE ccode = ?", code)[0].Rows[0][0]) > 0)
                        code = (long.Parse(code, CultureInfo.InvariantCulture) + 1).ToString(CultureInfo.InvariantCulture).PadLeft(10, '0');
                    var values = new List<object> { headId, side.Type == "08" ? 1 : 0, side.Type, side.BusType, side.Source, code, login.cUserName, DateTime.Now };
                    values.AddRange(voucher.First().Take(headCount));
                    StockInsert(con, head, new[] { "id", "brdflag", "cvouchtype", "cbustype", "csource", "ccode", "cmaker", "dnmaketime" }
                        .Concat(names.Take(headCount)), values);
                    foreach (object[] line in voucher.Where(r => r[headCount] != null && !(r[headCount] is DBNull)))
                    {
                        values = new List<object> { StockNextKey(con, body, "autoid"), headId };
                        values.AddRange(line.Skip(headCount));
                        StockInsert(con, body, new[] { "autoid", "id" }.Concat(names.Skip(headCount)), values);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the other-out and other-in vouchers that approving the transfer or shape change wrote: "" when done (or none),
        /// else the reason (one of them is approved).
        /// </summary>
        static string RemoveStockVouchers(StandInConnection con, string sVouchType, int id)
        {
            StockSide[] sides;
            if (!StockSides.TryGetValue(sVouchType, out sides))
                return "";
            string[] tables = SaveTables[sVouchType];
            object code = con.Execute("SELECT " + tables[2] + " FROM " + tables[0] + " WHERE ID = ?", id)[0].Rows[0][0];
            var written = sides.SelectMany(s => con.Execute("SELECT id, chandler FROM RdRecord" + s.Type + " WHERE cbuscode = ? AND csource = ? AND cbustype = ?",
                code, s.Source, s.BusType)[0].Rows.Select(r => new { s.Type, Id = r[0], Verified = ApprovalText(r[1]).Trim() != "" })).ToList();
            if (written.Any(w => w.Verified))
                return "其他出入库单已审核,不能弃审(its other-in/out vouchers are approved)";
            foreach (var w in written)
            {
                con.Execute("DELETE FROM rdrecords" + w.Type + " WHERE id = ?", w.Id);
                con.Execute("DELETE FROM RdRecord" + w.Type + " WHERE id = ?", w.Id);
            }
            return "";
        }

        static long StockNextKey(StandInConnection con, string table, string key)
        {
            return Convert.ToInt64(con.Execute("SELECT ISNULL(MAX(" + key + "), 0) + 1 FROM " + table)[0].Rows[0][0], CultureInfo.InvariantCulture);
        }

        static void StockInsert(StandInConnection con, string table, IEnumerable<string> columns, List<object> values)
        {
            List<string> names = columns.ToList();
            con.Execute("INSERT INTO " + table + " (" + string.Join(", ", names) + ") VALUES (" + string.Join(", ", names.Select(n => "?")) + ")",
                values.Select(v => v is DBNull ? null : v).ToArray());
        }
    }
}
