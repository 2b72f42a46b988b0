/*
 * The PUT-capable POST/PATCH/PUT members of the other version of HttpClient (HttpClient.2.cs),
 * joined to this one for the Graph callers (OneDrive365, Contact365, Event365, TodoTask365).
 */
using System.Text;
using System.Threading.Tasks;
using ValreZo;

namespace DalsaTia
{
    public partial class HttpClient
    {
        public T PostPatchData<T>(ValreZoClass.PostPachEnum postPatch, byte[] dataBytes, out string error)
        {
            method = ValreZoClass.ToHttpMethod(postPatch);
            return SendData<T>(null, null, dataBytes, null, out error);
        }

        public async Task<(T Result, string Error)> PostPatchDataAsync<T>(ValreZoClass.PostPachEnum postPatch, string data)
        {
            method = ValreZoClass.ToHttpMethod(postPatch);
            return await SendDataAsync<T>(data, Encoding.UTF8, null, null);
        }

        public async Task<(T Result, string Error)> PostPatchDataAsync<T>(ValreZoClass.PostPachEnum postPatch, byte[] dataBytes)
        {
            method = ValreZoClass.ToHttpMethod(postPatch);
            return await SendDataAsync<T>(null, null, dataBytes, null);
        }
    }
}
