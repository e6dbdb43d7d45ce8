using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds the question list for each country and a rotating index per list. UIHandler reads and
/// advances the indices.
/// </summary>
public class QuestionsManager : MonoBehaviour
{
    public static QuestionsManager Instance { get; private set; }

    public List<Question> cyprusQuestions;
    public List<Question> germanyQuestions;
    public List<Question> greeceQuestions;
    public List<Question> hungaryQuestions;
    public List<Question> lithuaniaQuestions;
    public List<Question> romaniaQuestions;
    public List<Question> spainQuestions;



    public int cyprusIndex = 0;
    public int germanyIndex = 0;
    public int greeceIndex = 0;
    public int hungaryIndex = 0;
    public int lithuaniaIndex = 0;
    public int romaniaIndex = 0;
    public int spainIndex = 0;
    public string selectedCountry;
    void Awake()
    {
        // Check if an instance already exists
        if (Instance != null && Instance != this)
        {
            // Destroy the duplicate instance
            Destroy(this);
            return;
        }

        // Set the instance to this object
        Instance = this;
    }

    /// <summary>
    /// The lists are filled in Start, so they are null before then. A missing file leaves that
    /// country's list null.
    /// </summary>
    void Start()
    {
        cyprusQuestions = LoadQuestions("cyprus");
        germanyQuestions = LoadQuestions("germany");
        greeceQuestions = LoadQuestions("greece");
        hungaryQuestions = LoadQuestions("hungary");
        spainQuestions = LoadQuestions("spain");
        lithuaniaQuestions = LoadQuestions("lithuania");
        romaniaQuestions = LoadQuestions("romania");
    }

    /// <summary>
    /// Reads Resources/Questions/&lt;country&gt; as lines of '&lt;'-separated fields: the question,
    /// four options, then the correct letter. The first line is treated as a header and skipped.
    /// </summary>
    public List<Question> LoadQuestions(string country)
    {
        List<Question> questions = new List<Question>();

        var questionText = Resources.Load<TextAsset>($"Questions/{country}");
        if (questionText == null)
        {
            Debug.LogError("CSV file not found in Resources folder.");
            return null;
        }


        // Split the file into lines and skip the first line (index 0)
        var lines = questionText.text.Split('\n').Skip(1);
        foreach (var line in lines)
        {
            // Split each line into question and the four possible answers
            var qa = line.Split('<');
            // Lines with fewer than six fields, such as a trailing blank line, or with an empty
            // sixth field are dropped. Only the first character of the sixth field is kept, so a
            // trailing carriage return after the letter is harmless.
            if (qa.Length >= 6 && qa[5].Length > 0)
            {
                var question = new Question()
                {
                    question = qa[0],
                    optionA = qa[1],
                    optionB = qa[2],
                    optionC = qa[3],
                    optionD = qa[4],
                    correctOption = qa[5][0] // assuming correct option is the first char
                };
                questions.Add(question);
            }
        }

        for (int i = questions.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            (questions[i], questions[j]) = (questions[j], questions[i]);
        }


        return questions;
    }
}
[Serializable]
public class Question
{
    public string question;
    public string optionA;
    public string optionB;
    public string optionC;
    public string optionD;
    public char correctOption;
}
