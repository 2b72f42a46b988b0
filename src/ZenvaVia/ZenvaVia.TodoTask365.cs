/*
 * Represents a Microsoft To Do task in the JSON shape Microsoft Graph uses, and runs the Graph
 * calls for it: create or update one task, fetch one by id, list the tasks of a list, and list the
 * task lists. Every operation follows the same path. A DravaNix.Smtp built from
 * OutlookStatic.Office365GraphParams supplies an access token, and the call stops with a message
 * if there is none. Then a v1.0 URL is composed under the configured UserId, and a request from
 * OutlookStatic.CreateRequest365 is sent. Save and SaveAsync report failures in LastError, the
 * other sync methods through an out string, and the other async ones in the tuple's second item.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static ValreZo.ValreZoClass;
using static ZenvaVia.TodoTask365;

namespace ZenvaVia;

/// <summary>
/// Todo task (Microsoft Graph)
/// </summary>
public class TodoTask365 : BaseClass365
{
    #region public_enumerator
    /// <summary>
    /// The StringEnumConverter on importance writes member names verbatim, so these lowercase names
    /// are the exact strings sent to and read from Graph; renaming a member changes the wire value.
    /// </summary>
    public enum TodoTaskImportanceEnum
    {
        low,
        normal,
        high,
    }

    /// <summary>
    /// Same rule as the importance enum: each member name is the literal status string in the JSON,
    /// for example waitingOnOthers.
    /// </summary>
    public enum TodoTaskStatusEnum
    {
        notStarted,
        inProgress,
        completed,
        waitingOnOthers,
        deferred,
    }
    #endregion public_enumerator

    #region public_param
    /// <summary>
    /// Without the converter the value would be written as a number (high would become 2). Because
    /// the property is not nullable, the ignore-nulls setting in Save never drops it: a task saved
    /// without setting importance sends "low", the enum's default.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public TodoTaskImportanceEnum importance { get; set; }
    /// <summary>
    /// Non-nullable bools such as this one and hasAttachments are always serialized, so a patch
    /// sends false unless the caller sets them.
    /// </summary>
    public bool isReminderOn { get; set; }
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public TodoTaskStatusEnum status { get; set; }
    public string title { get; set; }
    /// <summary>
    /// The nullable dates are left out of the request body when null, because Save serializes with
    /// NullValueHandling.Ignore.
    /// </summary>
    public DateTime? createdDateTime { get; set; }
    public DateTime? lastModifiedDateTime { get; set; }
    public bool hasAttachments { get; set; }
    public List<string> categories { get; set; }
    /// <summary>
    /// Save uses this value to choose between creating (empty or null) and updating (set). When
    /// set, it is also serialized into the request body.
    /// </summary>
    public string id { get; set; }
    public Body365 body { get; set; }
    public DateTimeTimeZone365 dueDateTime { get; set; }
    #endregion public_param

    #region public_methods 
    /// <summary>
    /// Save/Update this todo/task <br/>
    /// if param id is empty or null save new todo task <br/>
    /// if param id is not empty or null update todo task. So If you want update you must set param id !!
    /// </summary>
    /// <param name="todoTaskListId">ID of the task list</param>
    /// <returns>ZenvaVia.TodoTask365/null<br/>
    /// <br/>if null the error message is in LastError
    /// </returns>
    public TodoTask365 Save(string todoTaskListId = "Tasks")
    {
        // The Smtp object is used here only to obtain a Graph access token from the shared Graph
        // parameters.
        DravaNix.Smtp ims = new()
        {
            SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams
        };
        // A null token ends the call before any HTTP request, and the token error is prefixed so
        // the caller can tell it apart from a request error.
        string? token = ims.GetTokenOffice365Graph(out var error);
        if (token is null)
        {
            LastError = "GetTokenOffice365Graph : " + error;
            return null;
        }

        string url = $"https://graph.microsoft.com/v1.0/users/{OutlookStatic.Office365GraphParams.UserId}/todo/lists/{todoTaskListId}/tasks";
        if( !string.IsNullOrEmpty(id))
            url += "/" + id;
        DalsaTia.HttpClient http = OutlookStatic.CreateRequest365(url, token);
        {
            // Asks Graph to express date-time values in the response in UTC.
            http.Headers.Add("Prefer: outlook.timezone=\"UTC\"");
            // The whole object is serialized. Null references such as body or categories are
            // omitted, so a patch leaves those fields unchanged on the server.
            string content = Newtonsoft.Json.JsonConvert.SerializeObject(this,
                        new Newtonsoft.Json.JsonSerializerSettings()
                        {
                            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
                        });
            var responseData = http.PostPatchData<TodoTask365>(
                string.IsNullOrEmpty(id) ? PostPachEnum.post : PostPachEnum.patch, content, out error);
            // Any non-null error means failure, and null is returned even if some response data
            // was read.
            if (error != null)
            {
                LastError = error;
                return null;
            }
            return responseData;
        }
    }
    /// <summary>
    /// Save/Update this todo/task Async<br/>
    /// if param id is empty or null save new todo task <br/>
    /// if param id is not empty or null update todo task. So If you want update you must set param id !!
    /// </summary>
    /// <param name="todoTaskListId">ID of the task list</param>
    /// <returns>ZenvaVia.TodoTask365/null<br/>
    /// <br/>if null the error message is in LastError
    /// </returns>
    public async Task<TodoTask365> SaveAsync(string todoTaskListId = "Tasks")
    {
        DravaNix.Smtp ims = new()
        {
            SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams
        };
        // The async token call returns a tuple with accessToken and error instead of an out
        // parameter.
        var tokenTask = await ims.GetTokenOffice365GraphAsync();
        if (tokenTask.accessToken is null)
        {
            LastError = "GetTokenOffice365Graph : " + tokenTask.error;
            return null;
        }

        string url = $"https://graph.microsoft.com/v1.0/users/{OutlookStatic.Office365GraphParams.UserId}/todo/lists/{todoTaskListId}/tasks";
        if (!string.IsNullOrEmpty(id))
            url += "/" + id;
        DalsaTia.HttpClient http = OutlookStatic.CreateRequest365(url, tokenTask.accessToken);
        {
            http.Headers.Add("Prefer: outlook.timezone=\"UTC\"");
            string content = Newtonsoft.Json.JsonConvert.SerializeObject(this,
                        new Newtonsoft.Json.JsonSerializerSettings()
                        {
                            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
                        });
            // The async request returns an object carrying Result and Error, which replaces the
            // out error of the sync path.
            var responseData = await http.PostPatchDataAsync<TodoTask365>(
                string.IsNullOrEmpty(id) ? PostPachEnum.post : PostPachEnum.patch, content );
            if (responseData.Error != null)
            {
                LastError = responseData.Error;
                return null;
            }
            return responseData.Result;
        }
    }

    /// <summary>
    /// Search for the todo task based on the key id<br/>
    /// </summary>
    /// <param name="taskId">Todo task id</param>
    /// <param name="error">Null or error messagew</param>
    /// <returns>todo task (could be null)</returns>
    /// <exception cref="ArgumentNullException"></exception>
    public static TodoTask365 FindById(string taskId, out string error, string todoTaskListId = "Tasks")
    {
        // Whitespace-only ids are rejected as well as null or empty ones, so no request is made
        // for them.
        if (string.IsNullOrWhiteSpace(taskId))
            throw new ArgumentNullException("TaskId is null or empty!");

        // CheckParams runs before any token request in each static lookup.
        CheckParams();
        DravaNix.Smtp ims = new()
        {
            SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams
        };
        string ? token = ims.GetTokenOffice365Graph(out error);
        if (token is null)
        {
            // The same out parameter that received the token error is overwritten with the
            // prefixed message.
            error = "GetTokenOffice365Graph : " + error;
            return null;
        }
        string url = $"https://graph.microsoft.com/v1.0/users/{OutlookStatic.Office365GraphParams.UserId}/todo/lists/{todoTaskListId}/tasks/{taskId}";
        DalsaTia.HttpClient http = OutlookStatic.CreateRequest365(url, token);
        {
            http.Headers.Add("Prefer: outlook.timezone=\"UTC\"");
            // GetData fills error on failure, and the method then returns null instead of a partly
            // read object.
            TodoTask365 todo = http.GetData<TodoTask365>(out error);
            if (error != null)
                return null;
            return todo;
        }
    }
    /// <summary>
    /// Search async for the todo task based on the key id<br/>
    /// </summary>
    /// <param name="taskId">Todo task id</param>
    /// <returns>todo task (could be null), null/error messagew</returns>
    /// <exception cref="ArgumentNullException"></exception>
    public static async Task<(TodoTask365, string)> FindByIdAsync(string taskId, string todoTaskListId = "Tasks")
    {
        if (string.IsNullOrWhiteSpace(taskId))
            throw new ArgumentNullException("TaskId is null or empty!");

        CheckParams();
        DravaNix.Smtp ims = new()
        {
            SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams
        };
        var tokenTask = await ims.GetTokenOffice365GraphAsync();
        if (tokenTask.accessToken is null)
        {
            return (null as TodoTask365, "GetTokenOffice365Graph : " + tokenTask.error);
        }
        string url = $"https://graph.microsoft.com/v1.0/users/{OutlookStatic.Office365GraphParams.UserId}/todo/lists/{todoTaskListId}/tasks/{taskId}";
        DalsaTia.HttpClient http = OutlookStatic.CreateRequest365(url, tokenTask.accessToken);
        {
            http.Headers.Add("Prefer: outlook.timezone=\"UTC\"");
            var todoTask = await http.GetDataAsync<TodoTask365>();
            // Result and Error are passed through without a check, so callers must test the second
            // item before trusting the first.
            return (todoTask.Result, todoTask.Error);
        }
    }

    /// <summary>
    /// Unlike the task calls, the list requests send no UTC Prefer header.
    /// </summary>
    public static TodoTasks365FolderCollection ListTodoTasksFolders(out string error)
    {
        CheckParams();
        DravaNix.Smtp ims = new()
        {
            SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams
        };
        
        string? token = ims.GetTokenOffice365Graph(out error);
        if (token is null)
        {
            error = "GetTokenOffice365Graph : " + error;
            return null;
        }
        // Targets the user's collection of task lists, so it needs no list id.
        string url = "https://graph.microsoft.com/v1.0/users/" + OutlookStatic.Office365GraphParams.UserId + "/todo/lists";
        DalsaTia.HttpClient http = OutlookStatic.CreateRequest365(url, token);
        {
            TodoTasks365FolderCollection responseData = http.GetData<TodoTasks365FolderCollection>(out error);
            if (error != null)
                return null;
            return responseData;
        }
    }
    public static async Task<(TodoTasks365FolderCollection, string)> ListTodoTasksFoldersAsync()
    {
        CheckParams();
        DravaNix.Smtp ims = new()
        {
            SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams
        };
        var tokenTask = await ims.GetTokenOffice365GraphAsync();
        if (tokenTask.accessToken is null)
        {
            // The token failure is reported the same way as a request failure: null first item,
            // message second.
            return (null as TodoTasks365FolderCollection, "GetTokenOffice365Graph : " + tokenTask.error);
        }
        string url = "https://graph.microsoft.com/v1.0/users/" + OutlookStatic.Office365GraphParams.UserId + "/todo/lists";
        DalsaTia.HttpClient http = OutlookStatic.CreateRequest365(url, tokenTask.accessToken);
        {
            var responseData = await http.GetDataAsync<TodoTasks365FolderCollection>();
            if (responseData.Error != null)
                return (null as TodoTasks365FolderCollection, responseData.Error) ;
            return (responseData.Result, null);
        }
    }

    /// <summary>
    /// Returns the tasks of a single list, by default the one addressed as "Tasks", as the
    /// collection Graph sends back for one GET.
    /// </summary>
    public static TodoTask365Collection ListTodoTasks(out string error, string todoTaskListId = "Tasks")
    {
        CheckParams();
        DravaNix.Smtp ims = new()
        {
            SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams
        };

        string? token = ims.GetTokenOffice365Graph(out error);
        if (token is null)
        {
            error = "GetTokenOffice365Graph : " + error;
            return null;
        }
        string url = $"https://graph.microsoft.com/v1.0/users/{OutlookStatic.Office365GraphParams.UserId}/todo/lists/{todoTaskListId}/tasks";
        DalsaTia.HttpClient http = OutlookStatic.CreateRequest365(url, token);
        {
            http.Headers.Add("Prefer: outlook.timezone=\"UTC\"");
            // On error the collection is discarded and null is returned together with the message.
            TodoTask365Collection responseData = http.GetData<TodoTask365Collection>(out error);
            if (error != null)
                return null;
            return responseData;
        }
    }
    /// <summary>
    /// Return list of the todo tasks of a task list
    /// </summary>
    /// <param name="todoTaskListId">ID of the task list mandatory</param>
    /// <returns>TodoTask365Collection/error message</returns>
    public static async Task<(TodoTask365Collection, string)> ListTodoTasksAsync(string todoTaskListId = "Tasks")
    {
        CheckParams();
        DravaNix.Smtp ims = new()
        {
            SendMailOffice365GraphParams = OutlookStatic.Office365GraphParams
        };
        var tokenTask = await ims.GetTokenOffice365GraphAsync();
        if (tokenTask.accessToken is null)
        {
            // Token failure returns null with the prefixed message, so callers need only test the
            // second item.
            return (null as TodoTask365Collection, "GetTokenOffice365Graph : " + tokenTask.error);
        }

        string url = $"https://graph.microsoft.com/v1.0/users/{OutlookStatic.Office365GraphParams.UserId}/todo/lists/{todoTaskListId}/tasks";
        DalsaTia.HttpClient http = OutlookStatic.CreateRequest365(url, tokenTask.accessToken);
        {
            http.Headers.Add("Prefer: outlook.timezone=\"UTC\"");
            var responseData = await http.GetDataAsync<TodoTask365Collection>();
            // Unlike FindByIdAsync, this method returns a null collection whenever Error is set,
            // and returns null as the message on success.
            if (responseData.Error != null)
                return (null as TodoTask365Collection, responseData.Error);
            return (responseData.Result, null);
        }
    }


    /// <summary>
    /// Every construction calls FlowchartUtility.AddBuildCodemapAttribute. That includes the
    /// instances Newtonsoft creates through this parameterless constructor when it deserializes
    /// responses.
    /// </summary>
    public TodoTask365() { FlowchartUtility.AddBuildCodemapAttribute(); }

    #endregion public_methods 
}
