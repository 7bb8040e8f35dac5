using Facebook.MiniJSON;
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ZalviZo
{
    /// <summary>
    /// Profile of one user, held as a loosely typed dictionary and refreshed through a Graph API
    /// query that names only the fields asked for so far.
    /// </summary>
    public class FacebookProfileData
    {
        public event Action<FacebookProfileData> ProfileDataDidRefresh;
        private string m_fields = null;
        private Action m_refreshCallback;
        private Dictionary<string, object> m_profile;

        /// <summary>
        /// The data must hold a string under "id". The dictionary becomes the profile, so HasData
        /// is true straight away and every field counts as queried.
        /// </summary>
        public FacebookProfileData(Dictionary<string, object> data)
        {
            Id = (string)data["id"];
            m_profile = data;
        }

        /// <summary>
        /// No profile exists until a refresh completes, so HasData is false and HasField returns
        /// false for every field.
        /// </summary>
        public FacebookProfileData(string id, string fields)
        {
            m_fields = fields;
            Id = id;
        }

        public bool HasData
        { get { return m_profile != null; } }

        public bool IsBusy { get; private set; }

        /// <summary>
        /// Null before any data, and for a profile without "name".
        /// </summary>
        public string Name
        {
            get
            {
                object data = null;
                if (m_profile != null)
                {
                    m_profile.TryGetValue("name", out data);
                }
                return (string)data;
            }
        }

        public string Id { get; private set; }

        /// <summary>
        /// Id is fixed at construction, while this reads "id" from whatever profile the last
        /// refresh stored.
        /// </summary>
        public string RawId
        {
            get
            {
                object id = null;
                if (m_profile != null)
                {
                    m_profile.TryGetValue("id", out id);
                }
                return (string)id;
            }
        }

        public bool HasField(string field)
        {
            DebugLog.Log("[FacebookProfileData] Has Field: " + field);

            // We can't have a field if we don't know any of the profile fields...
            if (m_profile != null)
            {
                bool hasField = m_profile.ContainsKey(field);
                // A null field list means every field counts as queried. Otherwise this is a
                // substring test on the comma-separated list.
                bool queriedField = m_fields == null ? true : m_fields.Contains(field);
                return hasField && queriedField;
            }
            else
            {
                DebugLog.LogError("[FacebookProfileData] HasField - Null Profile!");
            }
            return false;
        }

        public void RequestField(string field, Action callback = null)
        {
            // What we need is in the profile already
            if (!HasField(field))
            {
                // Only one pending callback is kept, so a later request replaces an earlier one
                // that has not fired yet.
                m_refreshCallback = callback;
                // A profile built from data has no list, so it starts from the fields it holds, and
                // the refresh that replaces it keeps them.
                m_fields = (m_fields == null ? string.Join(",", m_profile.Keys) : m_fields) + "," + field;

                // @note: We can't know whether or not the profile data was indeed refreshed
                // ...we MIGHT let them know if there is no data but that doesn't tell us
                // anything as the data might not be there in the first place
                Singleton<FacebookManager>.Instance.StartCoroutine(RefreshProfileData());
            }
            // We have the data already - let them know
            else
            {
                if (callback != null)
                {
                    callback();
                }
            }
        }

        public object ValueForField(string field)
        {
            if (HasField(field))
            {
                object value = null;
                m_profile.TryGetValue(field, out value);
                return value;
            }
            else
            {
                DebugLog.LogError("[FacebookProfileData] Could not find field \"" + field + "\" on friend: " + Name + " (" + Id + ")");
            }
            return null;
        }

        public System.Collections.IEnumerator RefreshProfileData()
        {
            IsBusy = true;
            // For example "123?fields=name,picture".
            string apiQuery = Id + "?fields=" + m_fields;
            DebugLog.Log("[FacebookProfileData] RefreshProfileData: " + apiQuery);

            FacebookAPIWaiter apiWaiter = new FacebookAPIWaiter(apiQuery, HttpMethod.GET, true);
            // Polls once per frame on the manager's coroutine until the request finishes.
            while (!apiWaiter.IsDone())
            {
                yield return null;
            }

            // Complete!
            GetProfileDataCallback(apiWaiter.GetGraphResponse());
        }

        public override string ToString()
        {
            return string.Format("[FacebookProfileData: HasData={0}, IsBusy={1}, Name={2}, Id={3}, RawId={4}]", this.HasData, this.IsBusy, this.Name, this.Id, this.RawId);
        }

        private void GetProfileDataCallback(IGraphResult response)
        {
            // Response exception??? BAD BAD BAD!
            if (!string.IsNullOrEmpty(response.Error))
            {
                DebugLog.Log("[FacebookProfileData] FB Error: " + response.Error);
                IsBusy = false;
                // Cleared before the call so each callback fires at most once, on error as well as
                // on success, and one that the callback itself requests is kept.
                if (m_refreshCallback != null)
                {
                    Action refreshCallback = m_refreshCallback;
                    m_refreshCallback = null;
                    refreshCallback();
                }
            }
            // Response is good!
            else
            {
                // The old profile is dropped first. An empty result leaves an empty dictionary,
                // and JSON that is not an object leaves null.
                m_profile = new Dictionary<string, object>();

                // Did we get results to deserialize?
                if (!string.IsNullOrEmpty(response.RawResult))
                {
                    m_profile = Json.Deserialize(response.RawResult) as Dictionary<string, object>;
                }

                IsBusy = false;

                // Send off any callbacks still waiting...
                if (m_refreshCallback != null)
                {
                    Action refreshCallback = m_refreshCallback;
                    m_refreshCallback = null;
                    refreshCallback();
                }

                // Listeners hear only about successful refreshes, after the single callback has
                // run.
                if (ProfileDataDidRefresh != null)
                {
                    ProfileDataDidRefresh(this);
                }
            }
        }
    }
}
