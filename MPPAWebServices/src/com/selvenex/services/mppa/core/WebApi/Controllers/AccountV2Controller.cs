/*
 * Serves the v2 account endpoints: password login for mobile, website and guest clients,
 * forgot-password and code checks, and logout. LogIn and LogInGuest run a chain of checks (active,
 * exists, mobile access, existing session) and then pass the password check to LogInMobile or
 * LogInWebSite. Those two keep their own failed-attempt count and lockout before calling the OWIN
 * sign-in manager. On success GenerateClaims builds a one-hour bearer token, saves it as a session
 * row, sets it in a cookie, and returns it with the user's profile, permissions and any active
 * transaction. Login outcomes are reported in a "login" field of the returned JSON rather than as
 * HTTP status codes.
 */
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.logger;
using com.selvenex.services.mppa.datamodel;
using MPPAWebServices;
using MPPAWebServices.Models;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.OAuth;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using ResponseObject = com.selvenex.services.mppa.businessLayer.Models.ResponseObject;

namespace com.selvenex.services.mppa.core.WebApi.Controllers
{
    /// <summary>
    /// Web API creates a new controller instance for each request, so the fields below last for one
    /// request only.
    /// </summary>
    public class AccountV2Controller : ApiController
    {
        /// <summary>
        /// Both manager fields stay null unless the private setters assign them, so the properties
        /// below resolve the managers from the current request's OWIN context on each access.
        /// </summary>
        private MPPAWebServices.ApplicationSignInManager _signInManager;
        private ApplicationUserManager _userManager;
        /// <summary>
        /// Shared business object with its own MPPAEntities context. Guest creation, the password
        /// reset and code endpoints, and DeleteSession use it. The login paths create a separate
        /// UserClass instead.
        /// </summary>
        private UserClass _user = new UserClass(new MPPAEntities());

        // POST api/controllers/account/LogIn
        [Route("api/controllers/v2/account/LogIn")]
        [SDKCookieAuthorize]
        [HttpPost]
        public async Task<JObject> LogIn([FromBody] com.selvenex.services.mppa.businessLayer.Models.UserLoginModel userLoginModel)
        {
            // A body that fails to bind arrives as null and is rejected with 400 before any
            // lookup.
            if (userLoginModel == null)
            {
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            JObject tokenResponse = new JObject();

            //username is tosat with all lower cases
            string username = userLoginModel.Username.ToLower();

            // Only the lowercased copy is used for the lookups below. userLoginModel.Username
            // keeps the caller's casing, and that is what LogInMobile passes to the identity
            // managers.
            UserController userController = new UserController();

            //the user is active
            if (!userLoginModel.IsPSP && !userController.UserIsActive(username))
            {
                // The active check runs before the existence check and is skipped for PSP logins,
                // so a PSP login with an unknown name reaches the WrongCredentials reply below.
                tokenResponse = new JObject(
                    new JProperty("login", "failed"),
                    new JProperty("message", "Inactive")
               );

                return tokenResponse;
            }

            //the user exists
            if (!userController.UserExists(username))
            {
                tokenResponse = new JObject(
                    new JProperty("login", "failed"),
                    new JProperty("message", "WrongCredentials")
               );
                return tokenResponse;
            }
            
            // userInfo supplies the lockout and failed-attempt fields that LogInMobile and
            // LogInWebSite read and update, and the profile data that GenerateClaims returns.
            UserClass uc = new UserClass(new MPPAEntities());

            UserModel userInfo = uc.GetUserInfoByUsername(username);

            // Mobile path: clients without mobile access, or with a credit-user account, are
            // blocked unless IsPSP is set. After that, the outcome depends on the user's existing
            // mobile session.
            if (!userLoginModel.ComesFromWebsite)
            {
                bool hasMobileAccess = userController.HasMobileAccess(username);

                if (!hasMobileAccess && !userLoginModel.IsPSP)
                {
                    tokenResponse = new JObject(
                        new JProperty("login", "NoMobileAccess")
                   );

                    return tokenResponse;
                }

                //if the card is fuel card only
                if (userInfo.IsCreditUser == true &&  !userLoginModel.IsPSP)
                {
                    // The reply value is sent exactly as spelled here.
                    tokenResponse = new JObject(
                        new JProperty("login", "FleedCardBlocked")
                   );

                    return tokenResponse;
                }

                // check if the user has open session

                SessionModel existingUserSession = uc.GetUserMobileSession(userInfo.Id);

                // Session handling applies only when the stored mobile session has an IMEI. A
                // missing session, or one saved without an IMEI, goes to the plain sign-in in the
                // else branch.
                if (existingUserSession != null && existingUserSession.DeviceIMEI != null)
                {
                    // Same device: the old session is deleted only after a successful sign-in, and
                    // GenerateClaims then saves a new one. Any status not listed, such as
                    // RequiresVerification, falls out of this switch. Because the next test needs
                    // differing IMEIs, it then ends at the null return.
                    if (userLoginModel.DeviceIMEI == existingUserSession.DeviceIMEI)
                    {
                        SignInStatus logInStatus = await LogInMobile(userLoginModel, userInfo, uc);

                        switch (logInStatus)
                        {
                            case SignInStatus.Success:

                                // devicemobile is the same device imei just login
                                uc.DeleteSession(existingUserSession.Guid);
                                return GenerateClaims(userInfo, userController, userLoginModel, uc);
                            case SignInStatus.Failure:
                                tokenResponse = new JObject(
                                    new JProperty("login", "failed"),
                                    new JProperty("message", "WrongCredentials")
                                   );

                                return tokenResponse;
                            case SignInStatus.LockedOut:

                                // remainingTime is the floored number of seconds until
                                // LockoutEndDateUtc; for example, an end 90.7 seconds ahead gives
                                // 90. secondsLockedOut is passed through from userInfo as stored.
                                DateTime? lockoutEndDateUtc = userInfo.LockoutEndDateUtc;
                                DateTime now = DateTime.UtcNow;
                                var timeLeftToRemoteUnlock = lockoutEndDateUtc - now;
                                double remainingSeconds = timeLeftToRemoteUnlock.Value.TotalSeconds;
                                tokenResponse = new JObject(
                                    new JProperty("login", "LockedOut"),
                                    new JProperty("secondsLockedOut", userInfo.NumberOfSecondsLockedOut),
                                    new JProperty("remainingTime", Math.Floor(remainingSeconds))
                               );
                                return tokenResponse;
                        }
                    }

                    // Different device, with an IMEI in the request. A request without an IMEI,
                    // while the stored session has one, matches neither this test nor the one
                    // above and ends at the null return.
                    if (userLoginModel.DeviceIMEI != null && userLoginModel.DeviceIMEI != existingUserSession.DeviceIMEI)
                    {
                        // The other device's session is unexpired and the client has not asked to
                        // retry. The password is still checked, and LogInMobile counts a wrong one
                        // toward lockout. A correct one only yields OpenSession: no token is
                        // issued and the other session is kept.
                        if (!userLoginModel.TryAgainLogin && existingUserSession.ExpirationTime.ToUniversalTime() > DateTime.UtcNow)
                        {
                            // ask the cardo Close or try again
                            SignInStatus logInStatus = await LogInMobile(userLoginModel, userInfo, uc);
                            switch (logInStatus)
                            {
                                case SignInStatus.Failure:
                                    tokenResponse = new JObject(
                                        new JProperty("login", "failed"),
                                        new JProperty("message", "WrongCredentials")
                                   );

                                    return tokenResponse;

                                case SignInStatus.LockedOut:

                                    DateTime? lockoutEndDateUtc = userInfo.LockoutEndDateUtc;
                                    DateTime now = DateTime.UtcNow;
                                    var timeLeftToRemoteUnlock = lockoutEndDateUtc - now;
                                    double remainingSeconds = timeLeftToRemoteUnlock.Value.TotalSeconds;
                                    tokenResponse = new JObject(
                                        new JProperty("login", "LockedOut"),
                                        new JProperty("secondsLockedOut", userInfo.NumberOfSecondsLockedOut),
                                        new JProperty("remainingTime", Math.Floor(remainingSeconds))
                                   );
                                    return tokenResponse;

                                default:
                                    tokenResponse = new JObject(
                                        new JProperty("login", "OpenSession")
                                    );

                                    return tokenResponse;
                            }
                        }
                        else
                        {
                            // Takeover path: runs when the client sets TryAgainLogin or the other
                            // session has expired. With TryAgainLogin false, an expiration exactly
                            // equal to the current time matches neither this test nor the one
                            // above and ends at the null return.
                            if (userLoginModel.TryAgainLogin || existingUserSession.ExpirationTime.ToUniversalTime() < DateTime.UtcNow)
                            {
                                // delete the old session only if the password is correct
                                SignInStatus logInStatus = await LogInMobile(userLoginModel, userInfo, uc);
                                switch (logInStatus)
                                {
                                    // The other device's session is deleted only after the
                                    // password proves correct, so a failed takeover leaves it in
                                    // place.
                                    case SignInStatus.Success:

                                        // the session of the other device is replaced
                                        uc.DeleteSession(existingUserSession.Guid);
                                        return GenerateClaims(userInfo, userController, userLoginModel, uc);

                                    case SignInStatus.Failure:
                                        tokenResponse = new JObject(
                                            new JProperty("login", "failed"),
                                            new JProperty("message", "WrongCredentials")
                                       );

                                        return tokenResponse;
                                    case SignInStatus.LockedOut:

                                        DateTime? lockoutEndDateUtc = userInfo.LockoutEndDateUtc;
                                        DateTime now = DateTime.UtcNow;
                                        var timeLeftToRemoteUnlock = lockoutEndDateUtc - now;
                                        double remainingSeconds = timeLeftToRemoteUnlock.Value.TotalSeconds;
                                        tokenResponse = new JObject(
                                            new JProperty("login", "LockedOut"),
                                            new JProperty("secondsLockedOut", userInfo.NumberOfSecondsLockedOut),
                                            new JProperty("remainingTime", Math.Floor(remainingSeconds))
                                       );
                                        return tokenResponse;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // No IMEI-bearing session exists, so this is a plain sign-in with nothing to
                    // replace.
                    SignInStatus logInStatus = await LogInMobile(userLoginModel, userInfo, uc);
                    switch (logInStatus)
                    {
                        case SignInStatus.Success:
                            return GenerateClaims(userInfo, userController, userLoginModel, uc);
                        case SignInStatus.Failure:
                            tokenResponse = new JObject(
                                new JProperty("login", "failed"),
                                new JProperty("message", "WrongCredentials")
                           );

                            return tokenResponse;
                        case SignInStatus.LockedOut:

                            DateTime? lockoutEndDateUtc = userInfo.LockoutEndDateUtc;
                            DateTime now = DateTime.UtcNow;
                            var timeLeftToRemoteUnlock = lockoutEndDateUtc - now;
                            double remainingSeconds = timeLeftToRemoteUnlock.Value.TotalSeconds;
                            tokenResponse = new JObject(
                                new JProperty("login", "LockedOut"),
                                new JProperty("secondsLockedOut", userInfo.NumberOfSecondsLockedOut),
                                new JProperty("remainingTime", Math.Floor(remainingSeconds))
                           );
                            return tokenResponse;
                    }
                }
            }
            else
            {
                // Website path: any existing website session is deleted before the password is
                // checked, so a failed or locked-out attempt also ends it. The mobile-only checks,
                // HasMobileAccess and IsCreditUser, are not applied here.
                SessionModel existingUserSession = uc.GetUserWebSiteSession(userInfo.Id);
                if (existingUserSession != null) uc.DeleteSession(existingUserSession.Guid);

                SignInStatus logInStatus = await LogInWebSite(userLoginModel, userInfo, uc);
                switch (logInStatus)
                {
                    case SignInStatus.Success:
                        return GenerateClaims(userInfo, userController, userLoginModel, uc);
                    case SignInStatus.Failure:
                        tokenResponse = new JObject(
                            new JProperty("login", "failed"),
                            new JProperty("message", "WrongCredentials")
                       );

                        return tokenResponse;
                    case SignInStatus.LockedOut:

                        DateTime? lockoutEndDateUtc = userInfo.LockoutEndDateUtc;
                        DateTime now = DateTime.UtcNow;
                        var timeLeftToRemoteUnlock = lockoutEndDateUtc - now;
                        double remainingSeconds = timeLeftToRemoteUnlock.Value.TotalSeconds;
                        tokenResponse = new JObject(
                            new JProperty("login", "LockedOut"),
                            new JProperty("secondsLockedOut", userInfo.NumberOfSecondsLockedOut),
                            new JProperty("remainingTime", Math.Floor(remainingSeconds))
                       );
                        return tokenResponse;
                }
            }
            // Reached when the switch that ran does not handle the sign-in status, or in the
            // session cases noted above; the action then returns null.
            return null;
        }

        // POST api/controllers/account/LogInGuest
        [Route("api/controllers/v2/account/LogInGuest")]
        [SDKCookieAuthorize]
        [HttpPost]
        public async Task<JObject> LogInGuest([FromBody] com.selvenex.services.mppa.businessLayer.Models.UserLoginModel userLoginModel)
        {
            // Guest login replaces the password from the body with a fixed value before any check,
            // so guest accounts are created and signed in with the same password whatever the
            // client sent. Unlike LogIn, the username keeps its original casing.
            if (userLoginModel == null)
            {
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }
            userLoginModel.Password = "GUEST_PASSWORD_PLACEHOLDER";

            JObject tokenResponse = new JObject();

            string username = userLoginModel.Username;

            UserController userController = new UserController();

            UserClass uc = new UserClass(new MPPAEntities());

            //the user exists
            if (!userController.UserExists(username))
            {
                // Create New user
                UserGuestModel guestUser = new UserGuestModel();
                guestUser.UserName = username;
                // AddNewGuestUser reports its outcome as a JObject, which the code below parses
                // back to read the value of its first property.
                tokenResponse = _user.AddNewGuestUser(guestUser);
                // Read after AddNewGuestUser so that userInfo reflects the newly created account.
                UserModel userInfo = uc.GetUserInfoByUsername(username);

                IEnumerable<JToken> jTokens =
                         ((JToken)JObject.Parse(tokenResponse.ToString())).Children();

                // The root's children are its properties, and their children are the values, so
                // results[0] is the first property's value. Its text must contain the lowercase
                // substring true for the sign-in to run; otherwise null is returned.
                List<JToken> results = jTokens.Children().ToList();

                if (results[0].ToString().Contains("true"))
                {
                    SignInStatus logInStatus = await LogInMobile(userLoginModel, userInfo, uc);

                    // Guest sign-in handles only Success and Failure; LockedOut and any other
                    // status drop to the null return.
                    switch (logInStatus)
                    {
                        case SignInStatus.Success:
                            return GenerateClaims(userInfo, userController, userLoginModel, uc);
                        case SignInStatus.Failure:
                            tokenResponse = new JObject(
                                new JProperty("login", "failed"),
                                new JProperty("message", "WrongCredentials")
                           );

                            return tokenResponse;
                    }

                    return null;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                UserModel userInfo = uc.GetUserInfoByUsername(username);

                // Existing guest: inactive accounts are refused and website guests get null.
                // Mobile guests always replace any previous mobile session, with none of the
                // device checks LogIn performs.
                if (!userController.UserIsActive(username))
                {
                    tokenResponse = new JObject(
                         new JProperty("login", "failed"),
                         new JProperty("message", "Inactive")
                     );

                    return tokenResponse;
                }

                if (!userLoginModel.ComesFromWebsite)
                {
                    SignInStatus logInStatus = await LogInMobile(userLoginModel, userInfo, uc);

                    // Looked up before GenerateClaims saves the new session, so the Guid deleted
                    // on success belongs to the previous session.
                    SessionModel existingUserSession = uc.GetUserMobileSession(userInfo.Id);

                    switch (logInStatus)
                    {
                        case SignInStatus.Success:
                            if (existingUserSession != null)
                            {
                                uc.DeleteSession(existingUserSession.Guid);
                            }

                            return GenerateClaims(userInfo, userController, userLoginModel, uc);
                        case SignInStatus.Failure:
                            tokenResponse = new JObject(
                                new JProperty("login", "failed"),
                                new JProperty("message", "WrongCredentials")
                           );

                            return tokenResponse;
                    }
                }
                else
                {
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the manager assigned through the private setter when present, otherwise the
        /// ApplicationSignInManager registered in the request's OWIN context.
        /// </summary>
        public ApplicationSignInManager SignInManager
        {
            get
            {
                return _signInManager ?? Request.GetOwinContext().Get<ApplicationSignInManager>();
            }
            private set
            {
                _signInManager = value;
            }
        }

        /// <summary>
        /// Same fallback as SignInManager, for the ApplicationUserManager; both properties need a
        /// live Request.
        /// </summary>
        public MPPAWebServices.ApplicationUserManager UserManager
        {
            get
            {
                return _userManager ?? Request.GetOwinContext().GetUserManager<MPPAWebServices.ApplicationUserManager>();
            }
            private set
            {
                _userManager = value;
            }
        }

        /// <summary>
        /// Applies its own lockout check before the sign-in manager runs. An active
        /// LockoutEndDateUtc returns LockedOut without checking the password. A wrong password
        /// updates the counters through UserClass, and only a correct one reaches
        /// PasswordSignInAsync.
        /// </summary>
        private async Task<SignInStatus> LogInMobile(com.selvenex.services.mppa.businessLayer.Models.UserLoginModel userLoginModel, UserModel userInfo, UserClass uc)
        {
            // Check the username and password and if it is a valid pair login into the API
            ApplicationUser user = await UserManager.FindByNameAsync(userLoginModel.Username);

            // A null LockoutEndDateUtc makes this comparison false, so users who were never locked
            // out go on to the password check.
            if (userInfo.LockoutEndDateUtc >= DateTime.UtcNow)
            {
                return SignInStatus.LockedOut;
            }

            bool isPasswordCorrect = await UserManager.CheckPasswordAsync(user, userLoginModel.Password);

            if (!isPasswordCorrect)
            {
                // Increment user access failed count
                DateTime now = DateTime.UtcNow;
                // If LastAccessFailedDateUtc is null the difference is null, so the one-hour test
                // below is false and the failure takes the reset path.
                TimeSpan? lastTryDiff = now - (userInfo.LastAccessFailedDateUtc);
                // Raised on the in-memory model so that the threshold test below counts this
                // attempt.
                userInfo.AccessFailedCount += 1;

                // Failures less than an hour apart accumulate. With a last failure 20 minutes ago
                // the count grows; after 2 hours the count is reset and this failure is recorded
                // as the first, dated now.
                if (lastTryDiff < TimeSpan.FromHours(1))
                {
                    // Increment user access failed count
                    uc.IncrementUserAccessFailedCountAndDate(userInfo);

                    // At or above the identity manager's MaxFailedAccessAttemptsBeforeLockout the
                    // call reports LockedOut. The lockout time is written only when the count is
                    // at least 3, so with a configured maximum of 2 the second failure returns
                    // LockedOut without setting an end time.
                    if (userInfo.AccessFailedCount >= UserManager.MaxFailedAccessAttemptsBeforeLockout)
                    {
                        if (userInfo.AccessFailedCount - 3 >= 0)
                        {
                            uc.SetLockoutDateTime(userInfo);
                        }

                        return SignInStatus.LockedOut;
                    }

                    return SignInStatus.Failure;
                }

                // Reset access failed count and increment to initial 1 access failed count
                uc.ResetAccessFailedCount(userInfo);

                // Increment user access failed count
                uc.IncrementUserAccessFailedCountAndDate(userInfo);

                return SignInStatus.Failure;
            }

            // A correct password clears earlier failures before the sign-in manager runs;
            // shouldLockout lets that manager apply its own lockout rules as well.
            if (userInfo.AccessFailedCount > 0) uc.ResetAccessFailedCount(userInfo);

            // The status returned here is what LogIn and LogInGuest switch on.
            SignInStatus result = await SignInManager.PasswordSignInAsync(userLoginModel.Username, userLoginModel.Password, false, shouldLockout: true);

            return result;
        }

        /// <summary>
        /// Same steps as LogInMobile; the only difference is that PasswordSignInAsync receives the
        /// lowercased username.
        /// </summary>
        private async Task<SignInStatus> LogInWebSite(com.selvenex.services.mppa.businessLayer.Models.UserLoginModel userLoginModel, UserModel userInfo, UserClass uc)
        {
            // Check the username and password and if it is a valid pair login into the API
            ApplicationUser user = await UserManager.FindByNameAsync(userLoginModel.Username);

            if (userInfo.LockoutEndDateUtc >= DateTime.UtcNow)
            {
                return SignInStatus.LockedOut;
            }

            bool isPasswordCorrect = await UserManager.CheckPasswordAsync(user, userLoginModel.Password);

            if (!isPasswordCorrect)
            {
                // Increment user access failed count
                DateTime now = DateTime.UtcNow;
                TimeSpan? lastTryDiff = now - (userInfo.LastAccessFailedDateUtc);
                userInfo.AccessFailedCount += 1;

                if (lastTryDiff < TimeSpan.FromHours(1))
                {
                    // Increment user access failed count
                    uc.IncrementUserAccessFailedCountAndDate(userInfo);

                    if (userInfo.AccessFailedCount >= UserManager.MaxFailedAccessAttemptsBeforeLockout)
                    {
                        if (userInfo.AccessFailedCount - 3 >= 0)
                        {
                            uc.SetLockoutDateTime(userInfo);
                        }

                        return SignInStatus.LockedOut;
                    }

                    return SignInStatus.Failure;
                }

                // Reset access failed count and increment to initial 1 access failed count
                uc.ResetAccessFailedCount(userInfo);

                // Increment user access failed count
                uc.IncrementUserAccessFailedCountAndDate(userInfo);

                return SignInStatus.Failure;
            }

            if (userInfo.AccessFailedCount > 0) uc.ResetAccessFailedCount(userInfo);

            SignInStatus result = await SignInManager.PasswordSignInAsync(userLoginModel.Username.ToLower(), userLoginModel.Password, false, shouldLockout: true);

            return result;
        }

        /// <summary>
        /// Builds an 8-digit uppercase hex string from 4 random bytes. Masking with Int32.MaxValue
        /// clears the sign bit, so results range from 00000000 to 7FFFFFFF. X8 left-pads with
        /// zeros, so 0x1A2B becomes 00001A2B. GenerateClaims stores the string as the session AID.
        /// </summary>
        public static string RandomHexString()
        {
            byte[] randomBytes = new byte[4];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(randomBytes);
            }
            string s = String.Empty;
            Int32 randomInt = BitConverter.ToInt32(randomBytes, 0) & Int32.MaxValue;
            s += randomInt.ToString("X8");
            return s;
        }

        /// <summary>
        /// Issues the login result: a one-hour bearer token, a saved SessionModel holding it, the
        /// same token in the ASP_COOKIE response cookie, and a JSON reply. The reply carries the
        /// profile, permissions, functions, PIN flag and any active transaction. It depends on
        /// HttpContext.Current being available.
        /// </summary>
        private JObject GenerateClaims(UserModel userInfo, UserController userController, com.selvenex.services.mppa.businessLayer.Models.UserLoginModel userLoginModel, UserClass uc)
        {
            JObject tokenResponse = new JObject();

            // the duration of the token
            TimeSpan duration = TimeSpan.FromHours(1);

            //initializing ClaimsIdentity
            ClaimsIdentity identity = new ClaimsIdentity(OAuthDefaults.AuthenticationType);
            // The token carries only the lowercased user name as a claim; the rest of the reply is
            // not part of the token.
            identity.AddClaim(new Claim(ClaimTypes.Name, userInfo.UserName.ToLower()));

            // Expires token
            AuthenticationProperties properties = new AuthenticationProperties()
            {
                // Setting the start date to UTC now
                IssuedUtc = DateTime.UtcNow,
                // Setting the expiration date to one hour from UTC now
                ExpiresUtc = DateTime.UtcNow.Add(duration)
            };

            // The ticket's IssuedUtc and ExpiresUtc are copied into the session row below, so the
            // stored session and the token share the same one-hour window.
            AuthenticationTicket ticket = new AuthenticationTicket(identity, properties);
            // Protect serializes and encrypts the ticket with the bearer middleware's own format,
            // so the middleware can read the string back on later requests.
            string accessToken = Startup.OAuthBearerOptions.AccessTokenFormat.Protect(ticket);

            // Get permissions
            List<string> permisionList = userController.GetUserPermissions(userInfo.Id);

            // Get functions
            List<string> functionsList = userController.GetUserFunctions(userInfo.MandatorGuid, false);

            //get Active Transactions
            ActiveTransactionStatusClass atsc = new ActiveTransactionStatusClass(new MPPAEntities());

            TerminalClass terminalClass = new TerminalClass(new MPPAEntities());
            PumpClass pc = new PumpClass(new MPPAEntities());
            StationClass sc = new StationClass(new MPPAEntities());

            // The user's active transaction, if any, decides which pump, station, charging and
            // EVSE data are returned. With none, these keep their defaults and the reply shows
            // status as the text null.
            TransactionActiveStatu status = atsc.GetActiveTransaction(userInfo.Id);

            PumpModel pumpModel = new PumpModel();

            StationModel station = new StationModel();
            MPPAEntities entities = new MPPAEntities();
            Guid chargingTransactionGuid = new Guid();
            string evseId = "null";

            if (status != null)
            {
                // Fuel case: the workstation and card acceptor identify the terminal, whose
                // station supplies the station data and, by matching pump number, the pump
                // identifier. A missing pump number becomes 0, and no terminal or no matching pump
                // leaves the identifier empty.
                if (status.WorkstationID != null && status.CardAcceptorID != null)
                {
                    TerminalModel terminal = terminalClass.GetTerminalByWorkstationAndCardAcceptorId(status.WorkstationID, status.CardAcceptorID);

                    pumpModel.PumpNumber = status.PumpNumber == null ? 0 : status.PumpNumber.Value;
                    pumpModel.WorkstationId = status.WorkstationID;
                    if (terminal != null)
                    {
                        station = sc.GetStation(terminal.StationGuid);

                        // search the existing pump for the given transaction
                        PumpModel existingPump = pc.FindPumpByStationGuid(terminal.StationGuid.GetValueOrDefault()).Where(p => p.PumpNumber == pumpModel.PumpNumber).ToList().FirstOrDefault();

                        pumpModel.PumpIdentifier = existingPump == null ? string.Empty : existingPump.PumpIdentifier;
                    }
                    else
                    {
                        pumpModel.PumpIdentifier = string.Empty;
                    }
                }
                else if (status.WorkstationID != null && status.HubjectSessionId != null)
                {
                    //get the transaction 
                    Transaction transaction = entities.Transactions.Where(t => t.HubjectSessionId == status.HubjectSessionId).FirstOrDefault();

                    // Charging case: the transaction found by HubjectSessionId gives the charging
                    // transaction Guid, and its charging point gives the EVSE id and station. If
                    // either lookup finds nothing, evseId stays as the text null.
                    if (transaction != null)
                    {
                        chargingTransactionGuid = transaction.Guid;
                        ChargingPoint chargingPoint = entities.ChargingPoints.Where(c => c.Guid == transaction.ChargingPointGuid).FirstOrDefault();

                        if (chargingPoint != null)
                        {
                            evseId = chargingPoint.EvseId;
                            station = sc.GetStation(chargingPoint.StationGuid);
                        }
                    }

                    pumpModel.PumpIdentifier = string.Empty;
                }
                else
                {
                    pumpModel.PumpIdentifier = string.Empty;
                }
            }

            // Filled only for requests without a DeviceIMEI; for mobile devices every slot stays
            // null and HostName is saved empty.
            string[] userHostName = new String[3];
            
            if (string.IsNullOrEmpty(userLoginModel.DeviceIMEI))
            {
                try
                {
                    // Reverse DNS of the client address, keeping the first label, so a host name
                    // a.b.c yields a. Any lookup error falls back to the request's UserHostName.
                    userHostName = Dns.GetHostEntry(HttpContext.Current.Request.ServerVariables["remote_addr"]).HostName.Split('.');
                }
                catch (Exception)
                {
                    userHostName[0] = HttpContext.Current.Request.UserHostName;
                }
            }

            #region Save a SessionModel

            SessionModel Session = new SessionModel();
            Session.Guid = new Guid();
            Session.ExpirationTime = Convert.ToDateTime(ticket.Properties.ExpiresUtc.ToString());
            Session.DeviceIMEI = userLoginModel.DeviceIMEI;
            Session.CreationTime = Convert.ToDateTime(ticket.Properties.IssuedUtc.ToString());
            Session.UserGuid = userInfo.Id;
            Session.Token = accessToken;
            Session.ComesFromWebsite = userLoginModel.ComesFromWebsite;
            Session.HostName = !string.IsNullOrEmpty(userHostName[0]) ? userHostName[0] : string.Empty;
            Session.IsPSP = userLoginModel.IsPSP;
            // An AID is generated only for non-website sessions; website sessions store null.
            Session.AID = !userLoginModel.ComesFromWebsite ? RandomHexString() : null;

            #endregion Save a SessionModel

            // Statuses for which the reply includes pump and station objects; for any other active
            // status both are null.
            List<string> transactionStatusList = new List<string>();
            transactionStatusList.Add("STARTED");
            transactionStatusList.Add("TRIGGER_PULLED");
            transactionStatusList.Add("PUMP_RESERVED");
            transactionStatusList.Add("COMPLETED");
            transactionStatusList.Add("CHARGING_IN_PROGRESS");

            // Saved before the response is built, so the returned token already has a stored
            // session. LogIn deletes any replaced session before calling here.
            uc.SaveSession(Session);

            // The token goes into this cookie and also into access_token in the body.
            HttpCookie myCookie = new HttpCookie("ASP_COOKIE");
            myCookie.Value = accessToken;
            
            #region Check has Request Pin
                MPPAEntities me = new MPPAEntities();
                CardClass cc = new CardClass(me);
                // The user's card decides the PIN flag. Without a card requestPin stays false, so
                // ignorePin in the reply is true; with a card, ignorePin is the negation of
                // RequestPIN.
                businessLayer.Models.CardModel cm = cc.GetCardByUserId(userInfo.Id);

                FunctionClass fc = new FunctionClass(me);
                // False = PIN not required
                bool requestPin = false;
                if (cm != null)
                {
                    requestPin = cm.RequestPIN.Value;
                }
            #endregion Check has Request Pin


            HttpContext.Current.Response.Cookies.Add(myCookie);
            // The IsPSP field of the reply carries userInfo.IsCreditUser, not the request's IsPSP
            // flag. requestMileage is null when the user has no card.
            tokenResponse = new JObject(
                new JProperty("login", "success"),
                new JProperty("userName", userInfo.UserName),
                new JProperty("firstName", userInfo.FirstName),
                new JProperty("lastName", userInfo.LastName),
                new JProperty("email", userInfo.Email),
                new JProperty("permissionsList", permisionList),
                new JProperty("isGlobal", userInfo.IsGlobalAdmin),
                new JProperty("mandatorName", userInfo.MandatorName),
                new JProperty("mandatorGuid", userInfo.MandatorGuid),
                new JProperty("lastLogin", userInfo.LastLogin),
                new JProperty("userGuid", userInfo.Id),
                new JProperty("status", status != null ? status.Status : "null"),
                new JProperty("TransactionMatchCode", status != null ? status.TransactionMatchCode : null),
                new JProperty("transactionGuid", status?.TransactionGuid),
                new JProperty("requestMileage", cm != null ? (object)cm.RequestMileage : null),
                new JProperty("pump", status != null ? transactionStatusList.Contains(status.Status) ? JObject.Parse(JsonConvert.SerializeObject(pumpModel)) : null : null),
                new JProperty("station", status != null ? transactionStatusList.Contains(status.Status) ? JObject.Parse(JsonConvert.SerializeObject(station)) : null : null),
                new JProperty("functionsList", functionsList),
                new JProperty("IsPSP", userInfo.IsCreditUser),
                new JProperty("access_token", myCookie.Value),
                new JProperty("ignorePin", !requestPin),
                new JProperty("chargingTransactionGuid", chargingTransactionGuid),
                new JProperty("evseId", evseId != null ? evseId : "null")
            // Creating a JSON Object with all the permissions
            );

            return tokenResponse;
        }

        // POST api/controllers/account/SendForgotPasswordEmailWithCode
        [Route("api/controllers/v2/account/SendForgotPasswordEmailWithCode")]
        [SDKCookieAuthorize]
        [HttpPost]
        public ResponseObject SendForgotPasswordEmailWithCode(UserNameModel usernameModel)
        {
            // A missing body or failed validation gives 400. Otherwise UserClass handles the reset
            // email entirely, and its ResponseObject is returned as is.
            if (usernameModel == null || !ModelState.IsValid)
            {
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            ResponseObject passwordModelResponse = _user.SendForgotPasswordEmailWithCode(usernameModel);

            return passwordModelResponse;
        }

        // POST api/controllers/account/ChangeForgotPassword
        [Route("api/controllers/v2/account/ChangeForgotPassword")]
        [SDKCookieAuthorize]
        [HttpPost]
        public ResponseObject ChangeForgotPassword(com.selvenex.services.mppa.businessLayer.Models.UserPasswordModel userModel)
        {
            // Each model-state error is logged before the 400, since the client receives only the
            // status code.
            if (!ModelState.IsValid || userModel == null)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Account/ChangeForgotPassword");
                Log.WebAPI.Error("Invalid ModelState");

                foreach (ModelState modelState in ModelState.Values)
                {
                    foreach (var error in modelState.Errors)
                    {
                        Log.WebAPI.Error(error.ErrorMessage);
                    }
                }
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            // UserClass applies the new password; its ResponseObject is returned unchanged.
            ResponseObject msg = _user.ChangeForgotPassword(userModel);

            return msg;
        }

        // post api/accounts/DeleteSession
        [Route("api/controllers/v2/account/DeleteSession")]
        [HttpPost]
        [SDKCookieAuthorize]
        public void DeleteSession([FromBody] UserLogoutModel userLogout)
        {
            if (userLogout == null)
            {
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            // The user comes from the current authenticated identity, not from the body. The body
            // only chooses the website or mobile session and supplies the device IMEI.
            UserModel user = _user.GetUserLoggedIn();

            SessionModel Session = new SessionModel();

            if (userLogout.ComesFromWebsite)
            {
                Session = _user.GetUserWebSiteSession(user.Id);
            }
            else
            {
                Session = _user.GetUserMobileSession(user.Id);
            }

            if (Session != null)
            {
                // Deleted only when the body's IMEI equals the stored one. Two nulls compare
                // equal, so a website logout without an IMEI matches a website session saved
                // without one. A mismatch or a missing session is only logged, and the call still
                // returns no content.
                if (userLogout.DeviceIMEI == Session.DeviceIMEI)
                    _user.DeleteSession(Session.Guid);
                else
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("Account/DeleteSession");
                    Log.WebAPI.Error("Unable to delete session for another device IMEI" + Session.DeviceIMEI + " for user " + user.UserName + " - " + user.Id +
                          " DeviceIMEI: " + userLogout.DeviceIMEI);
                }
            }
            else
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Account/DeleteSession");
                Log.WebAPI.Error("Unable to delete session " + userLogout.DeviceIMEI + " for user " + user.UserName + " - " + user.Id);
            }
        }

        // POST api/controllers/account/CheckCode
        [Route("api/controllers/v2/account/CheckCode")]
        [SDKCookieAuthorize]
        [HttpPost]
        public ResponseObject CheckCode(businessLayer.Models.CodeModel codeModel)
        {
            // Validates the body, then lets UserClass check the code and returns its
            // ResponseObject unchanged.
            if (codeModel == null || !ModelState.IsValid)
            {
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            ResponseObject passwordModelResponse = _user.CheckCode(codeModel);

            return passwordModelResponse;
        }

    }
}
