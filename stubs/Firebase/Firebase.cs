// Stand-in for the Firebase Unity SDK (Firebase, Firebase.Analytics), as the project's MNFirebase
// wrapper calls it: analytics only. The dependency check answers Available; each logged event is
// printed with its parameters (Debug.Log) and sent nowhere.
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available
    }

    public class FirebaseApp
    {
        /// <summary>Nothing to fetch or fix here: the answer is Available at once.</summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            Debug.Log("[Firebase] CheckAndFixDependenciesAsync: Available");
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        private readonly string _name;
        private readonly object _value;

        public Parameter(string parameterName, string parameterValue)
        {
            _name = parameterName;
            _value = parameterValue;
        }

        public Parameter(string parameterName, long parameterValue)
        {
            _name = parameterName;
            _value = parameterValue;
        }

        public Parameter(string parameterName, double parameterValue)
        {
            _name = parameterName;
            _value = parameterValue;
        }

        public override string ToString()
        {
            return _name + "=" + _value;
        }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            StringBuilder sb = new StringBuilder("[Firebase] LogEvent ").Append(name);
            if (parameters != null)
                foreach (Parameter parameter in parameters)
                    sb.Append(' ').Append(parameter);
            Debug.Log(sb.ToString());
        }
    }
}
