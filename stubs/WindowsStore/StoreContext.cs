/*
 * Stand-in for WinRT Windows.Services.Store.StoreContext, StoreAppLicense and StoreLicense (not
 * served for net48), with the members TorlaVex.Account's MicrosoftStoreLogin calls. The app
 * licence holds no add-on licences, so no user is VIP through the Store; no purchase is ever made.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.System;

namespace Windows.Services.Store
{
    public partial class StoreContext
    {
        public static StoreContext GetForUser(User user) => new StoreContext();

        public Task<StoreAppLicense> GetAppLicenseAsync() => Task.FromResult(new StoreAppLicense());
    }

    public partial class StoreAppLicense
    {
        public IReadOnlyDictionary<string, StoreLicense> AddOnLicenses { get; } = new Dictionary<string, StoreLicense>();
    }

    public partial class StoreLicense
    {
        public DateTimeOffset ExpirationDate { get; internal set; }
    }
}
