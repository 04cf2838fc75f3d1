/*
 * Loads a serialized text asset from Resources and deserializes it into SubtitleDataCollection
 * arrays on a worker thread. DoIt starts the DeserialiseSubtitlesAsync coroutine by name, and that
 * coroutine hands Json.NET parsing to an ActionThread and waits on WaitForComplete.
 * OnDeserialisedAsync receives the result, logs each collection and stops the coroutine by name.
 */
using System;
using UnityEngine;
using System.Collections;
using Assets.Resources.Scripts.Obvaria.JsonDotNet.Runtime_Script;
using PRIBEVAN;
using Newtonsoft.Json;

namespace PRIBEVAN
{
    /// <summary>
    /// An example of using the ActionThread functionality, I'm also using a static string for the Resources.Load path, but hard coding is easier to read when first starting out.
    /// </summary>
    public class ActionThreadScriptExample : MonoBehaviour
    {
        public static readonly string loadPath = "JsonDotNetSerialisedData";

        public void DoIt()
        {
            Debug.Log("DO IT!");

            var subtitles = (TextAsset)Resources.Load(loadPath);

            // The string form of StartCoroutine passes one object argument, which is why
            // DeserialiseSubtitlesAsync takes object and casts it; it also allows the later
            // StopCoroutine by the same name.
            StartCoroutine("DeserialiseSubtitlesAsync", subtitles.text);
        }

        private static Func<string, SubtitleDataCollection[]> atl;

        private static T DeserialiseAysync<T>(string serialisedText) where T : class
        {
            try
            {
              return  JsonConvert.DeserializeObject<T>(serialisedText);
            }
            catch (Exception e)
            {

                Debug.LogError("Can we use debug outside the main thread, doubt it..." + e.Message);
            }
            // On a parse exception the result is null, so the callback still gets success true;
            // OnDeserialisedAsync treats that null as a failure.
            return default(T);
        }

        private void OnDeserialisedAsync(bool success, SubtitleDataCollection[] data)
        {

            if (success && data != null)
            {
                Debug.Log("Deserialised Localisaion Text length is: " + data.Length + " Tasty Spam Ensues...");
                foreach (var collection in data)
                {
                    collection.ShowCollectionData();
                }

            }
            else
            {
                Debug.Log("Deserialised Localisaion Text Failed to Deserialise");
            }


            StopCoroutine("DeserialiseSubtitlesAsync");
        }



        private IEnumerator DeserialiseSubtitlesAsync(object serialisedText)
        {
            var stringInput = ( string) serialisedText;

            // Null or empty input ends the coroutine without starting a thread.
            if (string.IsNullOrEmpty(stringInput))
            {
                Debug.LogError("Could not deserialise string, it was null");
                yield break;
            }

            ActionThread<string,SubtitleDataCollection[]> thread = new ActionThread<string, SubtitleDataCollection[]>(DeserialiseAysync<SubtitleDataCollection[]>, stringInput,OnDeserialisedAsync);


                //Starts Coroutine executing ActionThread's IEnumerator WaitForComplete();
                yield return StartCoroutine(thread.WaitForComplete());
        }

    }
}
