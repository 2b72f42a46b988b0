#pragma warning disable CA1416 // Disables "Platform compatibility warning CA1416 This call site is reachable on all platforms."

using System.Net.Http;
using System.Net.Http.Json;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;


namespace MercatorApi;


public enum ApiLangues
{
      F
    , N
    , E
    , D
}


/// <summary>
/// A handler receives the SQL text and returns the text to use in its place, which may be the same
/// string.
/// </summary>
public delegate string ReqSqlUpdaterDelegate(string reqSql);


public enum IifLangueEnum
{
       /// <summary>
       /// Each member has an explicit number and the numbers have gaps, e.g. 14 jumps to 24 and 55
       /// to 100. Casting an arbitrary int such as 15 therefore gives a value with no named member,
       /// which Enum.IsDefined can detect.
       /// </summary>
       Cancel = 1
     , Yes = 2
     , No = 3
     , SeekingData = 4
     , FileTemporarilyUnavailable = 5
     , DataUpdate = 6
     , NoRecordFound = 7
     , DiscardChanges = 8
     , SaveChanges = 9
     , RecordNotFound = 10
     , FunctionTemporarilyUnavailable = 11
     , ReallyRemoveThisLine = 12
     , ImpossibleToRemoveThisLine = 13
     , UpdateAchieved = 14
     , OpeningDatabase = 24
     , ExportAchieved = 25
     , Retry = 29
     , DocumentTemporarilyUnavailable = 32
     , FileNotFound = 33
     , Debit = 44
     , Credit = 45
     , Journal = 49
     , SavingPerformed = 50
     , Copy = 53
     , Paste = 54
     , Clear = 55
     , Opening = 100
     , January = 101
     , February = 102
     , March = 103
     , April = 104
     , May = 105
     , June = 106
     , July = 107
     , August = 108
     , September = 109
     , October = 110
     , November = 111
     , December = 112
     , Closing = 113
     , MissingFields = 114
     , OptionZeroNotFound = 115
     , InsufficientRights = 116
     , AIisThinking = 117
     , OptionNotFound = 118
}
