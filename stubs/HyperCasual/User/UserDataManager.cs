// Replacement for the maker's SDK User.UserDataManager (real logic): login days from the recorded
// launch dates. The first use in a process records today (DateTime.Today) in the KeyValueStore
// "UserData" under "loginDates" (a list of "yyyy-MM-dd").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using HyperCasual.Storages;

namespace HyperCasual.User
{
    public class UserDataManager : SettingsObject<UserDataManager>
    {
        const string Format = "yyyy-MM-dd";
        readonly HashSet<DateTime> dates;

        // True when this start is the first of the day.
        internal bool IsNewLogin { get; }

        UserDataManager()
        {
            var store = KeyValueStore.Get("UserData");
            var saved = store.Get<List<string>>("loginDates") ?? new List<string>();
            dates = new HashSet<DateTime>(saved.Select(d => DateTime.ParseExact(d, Format, CultureInfo.InvariantCulture)));
            IsNewLogin = dates.Add(DateTime.Today);
            if (IsNewLogin)
            {
                saved.Add(DateTime.Today.ToString(Format, CultureInfo.InvariantCulture));
                store.Set("loginDates", saved);
            }
        }

        public int GetTotalLoginDays() => dates.Count;

        // Consecutive days ending today.
        public int GetContinuousLoginDays()
        {
            int days = 0;
            for (var d = DateTime.Today; dates.Contains(d); d = d.AddDays(-1)) days++;
            return days;
        }
    }
}
