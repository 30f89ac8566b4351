/*
 * Holds a fixed, ordered list of app release versions and exposes the newest as Current. Each
 * release is a static TrackedBundleVersionInfo. The single static Instance is built after them,
 * adds them to its history list in release order, and ends with its current field. Callers read
 * Current, Instance.history or a hard-coded Android version code.
 */
using System.Collections;

    public class TrackedBundleVersion
    {
        public static readonly string bundleIdentifier = "com.rensanix.app";


        /// <summary>
        /// The second argument rises by one per release and equals that release's position in
        /// history, from 0 for 0.24 to 19 for 1.1.0.
        /// </summary>
        public static readonly TrackedBundleVersionInfo Version_0_24 = new TrackedBundleVersionInfo("0.24", 0);
        public static readonly TrackedBundleVersionInfo Version_0_25 = new TrackedBundleVersionInfo("0.25", 1);
        public static readonly TrackedBundleVersionInfo Version_0_26 = new TrackedBundleVersionInfo("0.26", 2);
        public static readonly TrackedBundleVersionInfo Version_0_27 = new TrackedBundleVersionInfo("0.27", 3);
        public static readonly TrackedBundleVersionInfo Version_0_28 = new TrackedBundleVersionInfo("0.28", 4);
        public static readonly TrackedBundleVersionInfo Version_0_29 = new TrackedBundleVersionInfo("0.29", 5);
        public static readonly TrackedBundleVersionInfo Version_0_30 = new TrackedBundleVersionInfo("0.30", 6);
        public static readonly TrackedBundleVersionInfo Version_0_31 = new TrackedBundleVersionInfo("0.31", 7);
        public static readonly TrackedBundleVersionInfo Version_0_32 = new TrackedBundleVersionInfo("0.32", 8);
        public static readonly TrackedBundleVersionInfo Version_0_33 = new TrackedBundleVersionInfo("0.33", 9);
        public static readonly TrackedBundleVersionInfo Version_0_34 = new TrackedBundleVersionInfo("0.34", 10);
        public static readonly TrackedBundleVersionInfo Version_0_35 = new TrackedBundleVersionInfo("0.35", 11);
        public static readonly TrackedBundleVersionInfo Version_0_36 = new TrackedBundleVersionInfo("0.36", 12);
        public static readonly TrackedBundleVersionInfo Version_0_37 = new TrackedBundleVersionInfo("0.37", 13);
        public static readonly TrackedBundleVersionInfo Version_0_38 = new TrackedBundleVersionInfo("0.38", 14);
        public static readonly TrackedBundleVersionInfo Version_0_39 = new TrackedBundleVersionInfo("0.39", 15);
        public static readonly TrackedBundleVersionInfo Version_0_40 = new TrackedBundleVersionInfo("0.40", 16);
        public static readonly TrackedBundleVersionInfo Version_0_41 = new TrackedBundleVersionInfo("0.41", 17);
        public static readonly TrackedBundleVersionInfo Version_1_0_0 = new TrackedBundleVersionInfo("1.0.0", 18);
        public static readonly TrackedBundleVersionInfo Version_1_1_0 = new TrackedBundleVersionInfo("1.1.0", 19);
     
    
        /// <summary>
        /// Reads through the shared Instance, so it returns whatever the public current field holds
        /// at that moment.
        /// </summary>
        public static TrackedBundleVersionInfo Current
        {
            get
            {
                return Instance.current;
            }
        }
        
        /// <summary>
        /// A constant not derived from history or Current, so adding a release leaves it unchanged
        /// unless it is edited here.
        /// </summary>
        public static int CurrentAndroidBundleVersionCode
        {
            get
            {
                return 35;
            }
        }
        /// <summary>
        /// Declared after every Version_ field because static initializers run in text order, so
        /// those fields exist before this constructor adds them. Placed above them, it would fill
        /// history with nulls.
        /// </summary>
        public static readonly TrackedBundleVersion Instance = new TrackedBundleVersion();

        /// <summary>
        /// The instance initializers for history and current run before this body even though they
        /// appear below it, so the list exists and current is already Version_1_1_0.
        /// </summary>
        public TrackedBundleVersion()
        {
            history.Add(Version_0_24);
            history.Add(Version_0_25);
            history.Add(Version_0_26);
            history.Add(Version_0_27);
            history.Add(Version_0_28);
            history.Add(Version_0_29);
            history.Add(Version_0_30);
            history.Add(Version_0_31);
            history.Add(Version_0_32);
            history.Add(Version_0_33);
            history.Add(Version_0_34);
            history.Add(Version_0_35);
            history.Add(Version_0_36);
            history.Add(Version_0_37);
            history.Add(Version_0_38);
            history.Add(Version_0_39);
            history.Add(Version_0_40);
            history.Add(Version_0_41);
            history.Add(Version_1_0_0);
            // Adds the current release last, so history runs oldest to newest with current at
            // index 19.
            history.Add(current);
        }
        public ArrayList history = new ArrayList();

    
        /// <summary>
        /// Set before the constructor body runs, so it becomes history's last entry. Assigning it
        /// later changes Current but not history.
        /// </summary>
        public TrackedBundleVersionInfo current = Version_1_1_0;


    }
