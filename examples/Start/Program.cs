// The start: loads the Main scene and runs the player loop for the seconds given (40 by default),
// printing the log.
using UnityEngine;
using UnityEngine.SceneManagement;

SceneManager.LoadScene("Main");
Host.Run(args.Length > 0 ? float.Parse(args[0]) : 40f);
