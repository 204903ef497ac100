// Stands in for the Firebase sign-in, analytics and messaging SDK: accounts kept in a JSON file in the data folder, events, topics and mails printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    /// <summary>
    /// Carries only a message here; Firebase's own FirebaseException also has an ErrorCode that
    /// callers can switch on, which this stub lacks.
    /// </summary>
    public class FirebaseException : Exception
    {
        public FirebaseException(string message) : base(message) { }
    }
}

namespace Firebase.Auth
{
    public class UserProfile
    {
        public string DisplayName { get; set; }
    }

    public class FirebaseUser
    {
        internal FirebaseUser(string uid, string email, string name)
        {
            UserId = uid;
            Email = email;
            DisplayName = name;
        }

        public string UserId { get; }
        public string Email { get; }
        public string DisplayName { get; internal set; }

        public Task UpdateUserProfileAsync(UserProfile profile)
        {
            return FirebaseAuth.DefaultInstance.Change(this, a => a.Name = profile.DisplayName);
        }

        public Task DeleteAsync()
        {
            // Deletion never fails for a stale sign-in here, whereas Firebase can refuse to delete
            // an account until the user has signed in again recently.
            return FirebaseAuth.DefaultInstance.Change(this, null);
        }
    }

    /// <summary>
    /// Every call completes before it returns, so a caller's continuation runs on its own thread.
    /// </summary>
    public class FirebaseAuth
    {
        const string NoUser = "There is no user record corresponding to this identifier. The user may have been deleted.";

        static FirebaseAuth defaultInstance;
        public static FirebaseAuth DefaultInstance { get { return defaultInstance ??= new FirebaseAuth(); } }

        public FirebaseUser CurrentUser { get; private set; }

        internal class Account
        {
            public string Email { get; set; }
            public string Password { get; set; }
            public string Uid { get; set; }
            public string Name { get; set; }
        }

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "signin_accounts.json"); } }

        static List<Account> Load()
        {
            if (!File.Exists(FilePath))
                return new List<Account>();
            return JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(FilePath));
        }

        static void Save(List<Account> accounts)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(accounts));
        }

        static Account Find(List<Account> accounts, string email)
        {
            return accounts.Find(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
        }

        static Task<T> Fail<T>(string message)
        {
            return Task.FromException<T>(new FirebaseException(message));
        }

        /// <summary>
        /// Setting CurrentUser raises no StateChanged event here, unlike FirebaseAuth, which
        /// notifies its listeners on sign-in and sign-out.
        /// </summary>
        Task<FirebaseUser> SignedIn(Account a)
        {
            CurrentUser = new FirebaseUser(a.Uid, a.Email, a.Name);
            return Task.FromResult(CurrentUser);
        }

        public Task<FirebaseUser> CreateUserWithEmailAndPasswordAsync(string email, string password)
        {
            List<Account> accounts = Load();
            // Only a missing @ counts as badly formatted here; the Firebase service also rejects
            // other malformed addresses.
            if (string.IsNullOrEmpty(email) || !email.Contains("@"))
                return Fail<FirebaseUser>("The email address is badly formatted.");
            if (password == null || password.Length < 6)
                return Fail<FirebaseUser>("The given password is invalid. [ Password should be at least 6 characters ]");
            if (Find(accounts, email) != null)
                return Fail<FirebaseUser>("The email address is already in use by another account.");
            Account a = new Account { Email = email, Password = password, Uid = Guid.NewGuid().ToString("N").Substring(0, 28), Name = string.Empty };
            accounts.Add(a);
            Save(accounts);
            return SignedIn(a);
        }

        public Task<FirebaseUser> SignInWithEmailAndPasswordAsync(string email, string password)
        {
            Account a = Find(Load(), email);
            if (a == null)
                return Fail<FirebaseUser>(NoUser);
            if (a.Password != password)
                return Fail<FirebaseUser>("The password is invalid or the user does not have a password.");
            return SignedIn(a);
        }

        public Task SendPasswordResetEmailAsync(string email)
        {
            if (Find(Load(), email) == null)
                return Fail<bool>(NoUser);
            Console.WriteLine("[mail] to " + email + ": link to reset your password");
            return Task.CompletedTask;
        }

        public void SignOut()
        {
            CurrentUser = null;
        }

        /// <summary>
        /// Edits the stored account of u, or deletes it (and signs out) when edit is null.
        /// </summary>
        internal Task Change(FirebaseUser u, Action<Account> edit)
        {
            List<Account> accounts = Load();
            Account a = accounts.Find(x => x.Uid == u.UserId);
            if (a == null)
                return Fail<bool>(NoUser);
            if (edit == null)
            {
                accounts.Remove(a);
                if (CurrentUser == u)
                    CurrentUser = null;
            }
            else
            {
                edit(a);
                u.DisplayName = a.Name;
            }
            Save(accounts);
            return Task.CompletedTask;
        }
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        public Parameter(string parameterName, string parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public string Name { get; }
        public string Value { get; }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Console.WriteLine("[analytics] event " + name + string.Concat(parameters.Select(p => " " + p.Name + "=" + p.Value)));
        }

        public static void SetUserProperty(string name, string property)
        {
            Console.WriteLine("[analytics] property " + name + "=" + property);
        }

        /// <summary>
        /// screenClass is ignored here; Firebase records it together with the screen name.
        /// </summary>
        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Console.WriteLine("[analytics] screen " + screenName);
        }
    }
}

namespace Firebase.Messaging
{
    public static class FirebaseMessaging
    {
        public static Task SubscribeAsync(string topic)
        {
            Console.WriteLine("[topic] subscribe " + topic);
            return Task.CompletedTask;
        }

        public static Task UnsubscribeAsync(string topic)
        {
            Console.WriteLine("[topic] unsubscribe " + topic);
            return Task.CompletedTask;
        }
    }
}
