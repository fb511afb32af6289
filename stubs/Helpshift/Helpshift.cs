// Stand-in for the Helpshift support SDK: install, login and the FAQ screen are recorded and logged;
// no support desk is reached.
using UnityEngine;

namespace Helpshift
{
    public class HelpshiftUser
    {
        HelpshiftUser(string identifier) => Identifier = identifier;

        public string Identifier { get; }

        public class Builder
        {
            readonly string identifier;

            /// <summary>
            /// The email argument is dropped here, while Helpshift's builder keeps it with the
            /// user.
            /// </summary>
            public Builder(string identifier, string email)
            {
                this.identifier = identifier;
            }

            public HelpshiftUser build() => new HelpshiftUser(identifier);
        }
    }

    public class HelpshiftSdk
    {
        static HelpshiftSdk instance;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => Engine.Resetting += () => instance = null;

        public static HelpshiftSdk getInstance() => instance ??= new HelpshiftSdk();

        public bool Installed { get; private set; }
        public HelpshiftUser User { get; private set; }
        public int FaqsShown { get; private set; }

        public void install()
        {
            Installed = true;
            Debug.Log("[Helpshift stand-in] installed");
        }

        public void login(HelpshiftUser user)
        {
            User = user;
            Debug.Log($"[Helpshift stand-in] logged in {user.Identifier}");
        }

        public void showFAQs()
        {
            FaqsShown++;
            Debug.Log("[Helpshift stand-in] FAQs shown");
        }
    }
}
