/*
 * Tracks a token moving through a NodeEditorFramework node graph, with a hierarchical id, one path
 * state per id level and a stack of GameObject pair lists. Child tokens are built from a parent by
 * extending its id and path prefixes and copying its parameter stack. The constructors that take
 * arguments register the token in the shared static tokenList unless addToTokenList is false.
 * getNeighbours and getNeighboursWithTheirChilds scan that list by id prefix, and assigning
 * CurrentNode stamps changeNodeTime.
 */
using UnityEngine;
using System.Collections.Generic;
using NodeEditorFramework;
namespace IxriTix
{
    public class Token
    {
        /// <summary>
        /// Shared by all tokens; neighbour lookups scan it in full.
        /// </summary>
        public static List<Token> tokenList = new List<Token>();
        /// <summary>
        /// Set only by the parameterless constructor, to the creation time.
        /// </summary>
        [System.NonSerialized]
        [HideInInspector]
        public float nextBehaviourTime;

        [System.NonSerialized]
        [HideInInspector]
        public float changeNodeTime;

        private Node currentNode = null;

        /// <summary>
        /// Starts ACTIVE with one empty parameter level and does not join tokenList; tokenID and
        /// pathStates stay null.
        /// </summary>
        public Token()
        {
            if (tokenList == null)
                tokenList = new List<Token>();
            touchedObject = null;
            repeatIndex = 0;
            tokenState = TokenState.ACTIVE;
            paramList = new List<List<KeyValuePair<GameObject, GameObject>>>();
            paramList.Add(new List<KeyValuePair<GameObject, GameObject>>());
            nextBehaviourTime = Time.time;
        }
        /// <summary>
        /// Starts a new one-element id, ignoring the parent's id, while still inheriting its
        /// parameters.
        /// </summary>
        public Token(Token token, int id, TokenState tnState, PathState pathState, Node node, bool addToTokenList = true)
        {
            if (tokenList == null)
                tokenList = new List<Token>();
            tokenID = new List<int>();
            tokenID.Add(id);
            pathStates = new List<PathState>();
            pathStates.Add(pathState);
            tokenState = tnState;
            CurrentNode = node;
            if (tokenList == null)
                tokenList = new List<Token>();
            if (addToTokenList)
                tokenList.Add(this);

            // Each parent level is copied into a new list, so addParams on the child leaves the
            // parent untouched, though the pairs refer to the same GameObjects; example: a parent
            // with two levels yields a child with three, the last empty.
            paramList = new List<List<KeyValuePair<GameObject, GameObject>>>();
            if (token != null)
            {
                if (token.paramList != null)
                {
                    foreach (List<KeyValuePair<GameObject, GameObject>> paramTokenValue in token.paramList)
                    {
                        List<KeyValuePair<GameObject, GameObject>> inObject = new List<KeyValuePair<GameObject,GameObject>>();
                        inObject.AddRange(paramTokenValue);
                        paramList.Add(inObject);
                    }
                }
            }
            paramList.Add(new List<KeyValuePair<GameObject, GameObject>>());
        }

        /// <summary>
        /// Extends the prefixes by one level; example: prefixId [0,2] and id 1 give tokenID
        /// [0,2,1], with pathState appended to prefixState the same way.
        /// </summary>
        public Token(Token token, List<int> prefixId, int id, TokenState tnState, List<PathState> prefixState, PathState pathState, Node node, bool addToTokenList = true)
        {
            tokenID = new List<int>();
            tokenID.AddRange(prefixId);
            tokenID.Add(id);
            pathStates = new List<PathState>();
            pathStates.AddRange(prefixState);
            pathStates.Add(pathState);
            tokenState = tnState;
            CurrentNode = node;
            if (tokenList == null)
                tokenList = new List<Token>();
            if (addToTokenList)
                tokenList.Add(this);

            paramList = new List<List<KeyValuePair<GameObject, GameObject>>>();
            if (token != null)
            {
                if (token.paramList != null)
                {
                    foreach (List<KeyValuePair<GameObject, GameObject>> paramTokenValue in token.paramList)
                    {
                        List<KeyValuePair<GameObject, GameObject>> inObject = new List<KeyValuePair<GameObject, GameObject>>();
                        inObject.AddRange(paramTokenValue);
                        paramList.Add(inObject);
                    }
                }
            }
            paramList.Add(new List<KeyValuePair<GameObject, GameObject>>());

        }

        /// <summary>
        /// Copies the prefixes unchanged and adds no new parameter level, so the token sits at the
        /// parent's depth.
        /// </summary>
        public Token(Token token, List<int> prefixId, TokenState tnState, List<PathState> prefixState, Node node, bool addToTokenList = true)
        {
            tokenID = new List<int>();
            tokenID.AddRange(prefixId);
            pathStates = new List<PathState>();
            pathStates.AddRange(prefixState);
            tokenState = tnState;
            CurrentNode = node;
            if (tokenList == null)
                tokenList = new List<Token>();
            if (addToTokenList)
                tokenList.Add(this);
            paramList = new List<List<KeyValuePair<GameObject, GameObject>>>();
            if (token != null)
            {
                if (token.paramList != null)
                {
                    foreach (List<KeyValuePair<GameObject, GameObject>> paramTokenValue in token.paramList)
                    {
                        List<KeyValuePair<GameObject, GameObject>> inObject = new List<KeyValuePair<GameObject, GameObject>>();
                        inObject.AddRange(paramTokenValue);
                        paramList.Add(inObject);
                    }
                }
            }
        }

        public GameObject touchedObject { get; set; }
        [HideInInspector]
        public GameObject secondObject { get; set; }

        public Vector3 initPosition { get; set; }
        public TokenState tokenState { get; set; }
        public List<PathState> pathStates { get; private set; }
        public int repeatIndex { get; set; }

        /// <summary>
        /// Collects siblings: listed tokens whose id has the same length and matches on all but the
        /// last element. Example: for [0,2,1], [0,2,0] and [0,2,5] qualify but [0,3,1] and [0,2] do
        /// not; with a one-element id, every other one-element token qualifies.
        /// </summary>
        public List<Token> getNeighbours()
        {
            List<Token> neighbours = new List<Token>();
            foreach (Token token in tokenList)
            {
                // Comparison is by reference, so a different token with an equal id is still
                // returned.
                if (token != this && token.tokenID.Count == tokenID.Count)
                {
                    bool same = true;
                    for (int i = 0; i < tokenID.Count - 1; i++)
                    {
                        if (token.tokenID[i] != tokenID[i])
                        {
                            same = false;
                            break;
                        }
                    }
                    if (same)
                    {
                        if(this != token)
                        neighbours.Add(token);
                    }
                }
            }
            return neighbours;
        }

        
        /// <summary>
        /// Like getNeighbours, but also accepts longer ids sharing the prefix, so descendants of
        /// the siblings and of this token itself are included; example: for [0,2,1] it also returns
        /// [0,2,0,4] and [0,2,1,3].
        /// </summary>
        public List<Token> getNeighboursWithTheirChilds()
        {
            List<Token> neighbours = new List<Token>();
            foreach (Token token in tokenList)
            {
                if (token != this && token.tokenID.Count >= tokenID.Count)
                {
                    bool same = true;
                    for (int i = 0; i < tokenID.Count - 1; i++)
                    {
                        if (token.tokenID[i] != tokenID[i])
                        {
                            same = false;
                            break;
                        }
                    }
                    if (same)
                    {
                        if (this != token)
                            neighbours.Add(token);
                    }
                }
            }
            return neighbours;
        }
        public List<int> tokenID { get; set; }

        /// <summary>
        /// The setter stamps changeNodeTime on every assignment, even of the same node, including
        /// from the constructors.
        /// </summary>
        public Node CurrentNode { get { return currentNode; } set { changeNodeTime = Time.time; currentNode = value; } }
        public List<List<KeyValuePair<GameObject, GameObject>>> paramList { get; set; }

        /// <summary>
        /// Appends to the newest parameter level, creating a first level when there is none; a null
        /// list only ensures that level exists.
        /// </summary>
        public void addParams(List<KeyValuePair<GameObject, GameObject>> list)
        {
            if (paramList == null)
            {
                paramList = new List<List<KeyValuePair<GameObject, GameObject>>>();
            }

            if (paramList.Count == 0)
            {
                paramList.Add(new List<KeyValuePair<GameObject, GameObject>>());
            }

            if (list != null)
                paramList[paramList.Count - 1].AddRange(list);
        }
    }
}
