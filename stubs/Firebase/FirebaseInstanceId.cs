// Stand-in for Firebase's InstanceId (Firebase.InstanceId.FirebaseInstanceId): no server; the
// token is a random hex id made locally, handed back in an already completed task.
using System;
using System.Threading.Tasks;

namespace Firebase.InstanceId
{
    public class FirebaseInstanceId
    {
        public static FirebaseInstanceId DefaultInstance { get; } = new FirebaseInstanceId();

        readonly string token = Guid.NewGuid().ToString("N");

        public Task<string> GetTokenAsync() => Task.FromResult(token);
    }
}
