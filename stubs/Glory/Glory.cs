/*
 * Stand-in for the Glory cash machine and its vendor library (the FCC web interface client, not
 * served): the request and response types PayTermGlory and its forms use, and FccOperator doing a
 * cash machine's work in memory. Each machine (by its server name) holds cassettes of coins and
 * notes and an entrance where people put cash in (Insert). A change takes what lies in the
 * entrance, keeps it and gives the change from the cassettes, largest first (result 10 when it
 * can't); a replenishment keeps the entrance's cash; a collect moves cassette cash to the
 * collection box (unit 4084), which the inventory shows.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Glory.Cash.WebInterface.FcclLib.SmartOffice120;

namespace Glory.Cash.WebInterface.FcclLib.SmartOffice120
{
    /// <summary>
    /// Simulates a cash machine's cash handling in memory, in whole cents. The machine table is
    /// static, so every FccOperator made with the same server name shares one machine, and each
    /// public method that reads or changes that machine's cash locks on it. Insert fills the
    /// entrance; ChangeAsync checks it every 50 ms until it holds the amount or the change timeout
    /// passes, then moves that cash into the cassettes and takes the change back out. Each response
    /// carries the request's Id and SeqNo, and its cash comes as denomination lists in ascending
    /// face value, leaving out face values with no pieces.
    /// </summary>
    public enum ResultCode { OK = 0, Busy = 3, ChangeShortage = 10, Cancelled = 12 }

    public class Denomination
    {
        /// <summary>Face value in cents.</summary>
        public string fv;
        public int Piece;
    }

    public class DenominationList : List<Denomination> { }

    public class Cash
    {
        public int type;
        public DenominationList Denomination = new DenominationList();
    }

    public class CashUnit
    {
        public int unitno;
        public DenominationList Denomination = new DenominationList();
    }

    public class CashUnits
    {
        public CashUnit[] CashUnit;
    }

    public class CashUnitsList : List<CashUnits> { }

    public class Time { public int hour, minute, second; }
    public class Date { public int day, month, year; }
    public class Status { public int Code; }

    public class Request
    {
        public string Id;
        public string SeqNo;
        public string SessionID;
        public int Option;
    }

    public class Response
    {
        public int result;
        public string ErrorMessage = "";
        public string Id;
        public string SeqNo;
    }

    public class StatusRequest : Request { }
    public class StatusResponse : Response { public Status Status = new Status(); }
    public class ResetRequest : Request { }
    public class ResetResponse : Response { }
    public class AdjustTimeRequest : Request { public Time Time; public Date Date; }
    public class AdjustTimeResponse : Response { }
    public class CollectRequest : Request { public int RequireVerification; public int Partial; public Cash Cash; }
    public class CollectResponse : Response { public Cash[] Cash; }
    public class UnLockUnitRequest : Request { }
    public class UnLockUnitResponse : Response { }
    public class LockUnitRequest : Request { }
    public class LockUnitResponse : Response { }
    public class OpenRequest : Request { }
    public class OpenResponse : Response { public string SessionID; }
    public class CloseRequest : Request { }
    public class CloseResponse : Response { }
    public class ChangeRequest : Request { public int Amount; }
    public class ChangeResponse : Response { public string User = "Mercator"; public string Amount; public Cash[] Cash; }
    public class ChangeCancelRequest : Request { }
    public class ChangeCancelResponse : Response { }
    public class InventoryRequest : Request { }
    public class InventoryResponse : Response { public Cash[] Cash; public CashUnitsList CashUnits; }
    public class StartReplenishmentFromEntranceRequest : Request { }
    public class StartReplenishmentFromEntranceResponse : Response { }
    public class EndReplenishmentFromEntranceRequest : Request { }
    public class EndReplenishmentFromEntranceResponse : Response { public Cash[] Cash; }
    public class ReplenishmentFromEntranceCancelRequest : Request { }
    public class ReplenishmentFromEntranceCancelResponse : Response { }
}

namespace MercatorAdditionalDevices
{
    public class FccOperator
    {
        /// <summary>The machines by server name, with their cassettes (pieces by face value in cents).</summary>
        private static readonly ConcurrentDictionary<string, Machine> machines = new ConcurrentDictionary<string, Machine>();

        private class Machine
        {
            public readonly SortedDictionary<int, int> Cassettes = new SortedDictionary<int, int>();
            public readonly SortedDictionary<int, int> CollectionBox = new SortedDictionary<int, int>();
            public readonly List<int> Entrance = new List<int>();
            public readonly List<int> Taken = new List<int>();

            public Machine()
            {
                foreach (int coin in new[] { 1, 2, 5, 10, 20, 50, 100, 200 }) Cassettes[coin] = 20;
                foreach (int note in new[] { 500, 1000, 2000 }) Cassettes[note] = 10;
                foreach (int note in new[] { 5000, 10000 }) Cassettes[note] = 0;
            }
        }

        private readonly Machine machine;
        private int changeTimeout = 30000;

        public FccOperator(string gloryServ)
        {
            machine = machines.GetOrAdd(gloryServ, _ => new Machine());
        }

        /// <summary>A person puts cash (face values in cents) in the machine's entrance.</summary>
        public static void Insert(string gloryServ, params int[] cents)
        {
            Machine m = machines.GetOrAdd(gloryServ, _ => new Machine());
            lock (m) m.Entrance.AddRange(cents);
        }

        public void SetChangeTimeout(int milliseconds) => changeTimeout = milliseconds;
        public void SetTimeout(int milliseconds) { }

        private static DenominationList List(IEnumerable<int> cents) => List(cents.GroupBy(c => c).ToDictionary(g => g.Key, g => g.Count()));

        private static DenominationList List(IDictionary<int, int> pieces)
        {
            var list = new DenominationList();
            list.AddRange(pieces.Where(p => p.Value > 0).OrderBy(p => p.Key).Select(p => new Denomination { fv = p.Key.ToString(), Piece = p.Value }));
            return list;
        }

        public Task<StatusResponse> GetStatusAsync(StatusRequest request) => Task.FromResult(new StatusResponse { Id = request.Id, SeqNo = request.SeqNo, Status = new Status { Code = 1 } });

        public ResetResponse Reset(ResetRequest request)
        {
            lock (machine) machine.Taken.Clear();
            return new ResetResponse { Id = request.Id, SeqNo = request.SeqNo };
        }

        public AdjustTimeResponse AdjustTime(AdjustTimeRequest request) => new AdjustTimeResponse { Id = request.Id, SeqNo = request.SeqNo };

        public Task<OpenResponse> OpenAsync(OpenRequest request) => Task.FromResult(new OpenResponse { Id = request.Id, SeqNo = request.SeqNo, SessionID = Guid.NewGuid().ToString("N") });

        public CloseResponse Close(CloseRequest request) => new CloseResponse { Id = request.Id, SeqNo = request.SeqNo };

        /// <summary>
        /// Waits (up to the change timeout) until the entrance holds the amount, keeps that cash
        /// and gives the change. Cash[0]: what came in; Cash[1]: the change.
        /// </summary>
        public Task<ChangeResponse> ChangeAsync(ChangeRequest request) => Task.Run(() =>
        {
            var response = new ChangeResponse { Id = request.Id, SeqNo = request.SeqNo, Amount = request.Amount.ToString() };
            DateTime end = DateTime.Now.AddMilliseconds(changeTimeout);
            while (true)
            {
                lock (machine)
                {
                    if (machine.Entrance.Sum() >= request.Amount)
                    {
                        List<int> inserted = machine.Entrance.ToList();
                        machine.Entrance.Clear();
                        Keep(inserted);
                        List<int> change = MakeChange(inserted.Sum() - request.Amount);
                        response.Cash = new[] { new Cash { type = 1, Denomination = List(inserted) }, new Cash { type = 2, Denomination = List(change ?? new List<int>()) } };
                        if (change == null)
                            response.result = (int)ResultCode.ChangeShortage;
                        return response;
                    }
                }
                if (DateTime.Now > end || request.Amount <= 0)
                {
                    response.result = (int)ResultCode.Cancelled;
                    response.ErrorMessage = "not enough cash in the entrance";
                    response.Cash = new[] { new Cash { type = 1 }, new Cash { type = 2 } };
                    return response;
                }
                Thread.Sleep(50);
            }
        });

        /// <summary>Puts the pieces in their cassettes.</summary>
        private void Keep(IEnumerable<int> cents)
        {
            foreach (int c in cents) machine.Cassettes[c] = machine.Cassettes.TryGetValue(c, out int n) ? n + 1 : 1;
        }

        /// <summary>The change from the cassettes, largest pieces first; null (nothing taken) when it can't be made.</summary>
        private List<int> MakeChange(int cents)
        {
            var change = new List<int>();
            foreach (int fv in machine.Cassettes.Keys.OrderByDescending(k => k).ToList())
                while (cents >= fv && machine.Cassettes[fv] > change.Count(c => c == fv))
                {
                    change.Add(fv);
                    cents -= fv;
                }
            if (cents != 0) return null;
            foreach (int c in change) machine.Cassettes[c]--;
            return change;
        }

        /// <summary>Gives back what lies in the entrance.</summary>
        public ChangeCancelResponse ChangeCancel(ChangeCancelRequest request)
        {
            lock (machine) machine.Entrance.Clear();
            return new ChangeCancelResponse { Id = request.Id, SeqNo = request.SeqNo };
        }

        public StartReplenishmentFromEntranceResponse StartReplenishmentFromEntrance(StartReplenishmentFromEntranceRequest request) =>
            new StartReplenishmentFromEntranceResponse { Id = request.Id, SeqNo = request.SeqNo };

        /// <summary>Keeps the entrance's cash in the cassettes; Cash[0] is what was deposited.</summary>
        public EndReplenishmentFromEntranceResponse EndReplenishmentFromEntrance(EndReplenishmentFromEntranceRequest request)
        {
            lock (machine)
            {
                List<int> deposited = machine.Entrance.ToList();
                machine.Entrance.Clear();
                Keep(deposited);
                return new EndReplenishmentFromEntranceResponse { Id = request.Id, SeqNo = request.SeqNo, Cash = new[] { new Cash { type = 1, Denomination = List(deposited) } } };
            }
        }

        public ReplenishmentFromEntranceCancelResponse ReplenishmentFromEntranceCancel(ReplenishmentFromEntranceCancelRequest request)
        {
            lock (machine) machine.Entrance.Clear();
            return new ReplenishmentFromEntranceCancelResponse { Id = request.Id, SeqNo = request.SeqNo };
        }

        /// <summary>
        /// Moves cassette cash to the collection box: the pieces listed, or with Partial 2 what
        /// exceeds each cassette's float; a verification only counts.
        /// </summary>
        public Task<CollectResponse> CollectAsync(CollectRequest request) => Task.Run(() =>
        {
            lock (machine)
            {
                if (request.RequireVerification != 1)
                {
                    IEnumerable<Denomination> pieces = request.Partial == 2
                        ? machine.Cassettes.Select(c => new Denomination { fv = c.Key.ToString(), Piece = Math.Max(0, c.Value - (c.Key < 500 ? 20 : 10)) })
                        : request.Cash?.Denomination ?? new DenominationList();
                    foreach (Denomination d in pieces.ToList())
                    {
                        int fv = int.Parse(d.fv), piece = Math.Min(d.Piece, machine.Cassettes.TryGetValue(fv, out int n) ? n : 0);
                        machine.Cassettes[fv] -= piece;
                        machine.CollectionBox[fv] = (machine.CollectionBox.TryGetValue(fv, out int b) ? b : 0) + piece;
                    }
                }
                return new CollectResponse { Id = request.Id, SeqNo = request.SeqNo };
            }
        });

        /// <summary>The cassettes (Cash) and the collection box (unit 4084).</summary>
        public Task<InventoryResponse> GetInventoryAsync(InventoryRequest request) => Task.Run(() =>
        {
            lock (machine)
                return new InventoryResponse
                {
                    Id = request.Id, SeqNo = request.SeqNo,
                    Cash = new[] { new Cash { type = 3, Denomination = List(machine.Cassettes) } },
                    CashUnits = new CashUnitsList { new CashUnits { CashUnit = new[] { new CashUnit { unitno = 4084, Denomination = List(machine.CollectionBox) } } } },
                };
        });

        public Task<UnLockUnitResponse> UnLockUnitAsync(UnLockUnitRequest request) => Task.FromResult(new UnLockUnitResponse { Id = request.Id, SeqNo = request.SeqNo });
        public Task<LockUnitResponse> LockUnitAsync(LockUnitRequest request) => Task.FromResult(new LockUnitResponse { Id = request.Id, SeqNo = request.SeqNo });
    }
}
