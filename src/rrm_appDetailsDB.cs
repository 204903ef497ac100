using System;
using System.Collections.Generic;
using UnityEngine;

public class rrm_appDetailsDB : MonoBehaviour
{
  public EasySQLiteManager dynamicDB;
  /// <summary>
  /// Set in Awake, so other scripts can reach the most recently awakened instance.
  /// </summary>
  public static rrm_appDetailsDB instance;
  /// <summary>
  /// Each query replaces this list, so after CheckAbout it holds only the rows for the checked id.
  /// </summary>
  public List<about> aboutlist = new List<about>();
    public class about
    {
        [EasySQLiteManager.PrimaryKey]
        public int id { get; set;}
        public string name { get; set;}
        public string content { get; set;}
        public int type { get; set;}
        public string lastupdate { get; set;}
        public string subheading { get; set; }
        public string logo { get; set; }

    }
    private void Awake()
    {
        instance = this;
    }
    public void GetAbout()
    {
        // Loads every row of the about table into aboutlist.
        aboutlist = dynamicDB.Select<about>("Select * from about");
    }

    /// <summary>
    /// Returns true when a row is inserted or overwritten, and false when the row already stored
    /// for this id has the same lastupdate.
    /// </summary>
    public bool CheckAbout(int id, string name, string content, int type, string lastupdate , string subheading , string logo)
    {
        aboutlist = dynamicDB.Select<about>("Select * from about WHERE id = " + id);

        // No row with this id yet, so a new one is built from all the arguments.
        if (aboutlist.Count == 0)
        {
            about temp = new about();
            temp.name = name;
            temp.id = id;
            temp.type = type;
            temp.content = content;
            temp.lastupdate = lastupdate;
            temp.subheading = subheading;
            temp.logo = logo;
            dynamicDB.Insert<about>(temp);
            return true;
        }
        else
        {
            rr_manager.instance.DebugLog("HAVE ABOUT ENTRY");
            // Only lastupdate decides whether to write: a stored "a" with a passed "b" overwrites
            // the row, while a passed "a" leaves it unchanged.
            if (!aboutlist[0].lastupdate.Equals(lastupdate))
            {
                aboutlist[0].name = name;
                aboutlist[0].id = id;
                aboutlist[0].type = type;
                aboutlist[0].content = content;
                aboutlist[0].lastupdate = lastupdate;
                aboutlist[0].subheading = subheading;
                aboutlist[0].logo = logo;
                dynamicDB.UpdateRecord<about>(aboutlist[0]);
                return true;
            }
      }

      return false;
    }

}
