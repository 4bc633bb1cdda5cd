/*
 * Runs a round of a card game in which every card is an int index into the Tableau's card list,
 * moving among a draw pile, a discard list and the stacks. StartGame fills the draw pile in random
 * order, and a 250 ms timer then deals 2×StackCount+1 cards round-robin. Each later draw lands on
 * the current stack, which moves on to the next non-empty stack unless a removal has held it.
 * Three touching cards reaching an end of that stack go to the discard list and score when their
 * values sum to a multiple of 10 or one is a joker. Rounds can be saved, restored and have their
 * last draw undone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Tao.Sdl;
using CyneRix.SDLWinMgr;
using CyneRix.SDLWinMgr.aedGUI;

#region Game Controller
public sealed partial class GameController : IDisposable
{
    #region Fields
    #region Game Parts
    private ScoreKeeper scorer;
    private Tableau cardStack;
    #endregion
    #region Game Stacks
    /// <summary>
    /// Cards are int indexes into cardStack.GetCards(). The top of drawPile is the next card drawn.
    /// Discard collects removed cards and is shuffled back onto drawPile once the pile runs out.
    /// Each stack list runs from the card drawn highest on screen (index 0) to the most recently
    /// added card at the end.
    /// </summary>
    private Stack<int> drawPile;
    private List<int> discard;
    private List<int>[] stacks;
    #endregion
    #region Control Cards
    /// <summary>
    /// Indexes of the first and second selected cards, or NoIndex. The first is always set before
    /// the second.
    /// </summary>
    private int firstControl, secondControl;
    #endregion
    #region Control Scoreboards
    /// <summary>
    /// roundScore holds the values of cards selected and removed since the stack last moved, and
    /// exchanges counts the removals in that time. When the stack moves or the round ends,
    /// totalScore gains roundScore × exchanges; e.g. two removals adding 40 to roundScore add 80.
    /// </summary>
    private int roundScore;
    private int exchanges;
    private int totalScore;
    #endregion
    #region Control Cycling
    /// <summary>
    /// currentStack is -1 until the deal reaches stack 0. When hasExchanged is true the next draw
    /// may move to another stack; when false it stays on this one. advanced records whether the
    /// latest AdvanceStack moved, which StepBack needs during undo.
    /// </summary>
    private int currentStack = -1;
    private bool hasExchanged = true;
    private bool advanced;
    #endregion
    #region Deal Automatically Timer
    private aedTimer autoDealTimer;
    /// <summary>
    /// Deal ticks still to run; while positive, DrawNextCard ignores the deck.
    /// </summary>
    private int autoDealTimerLoops;
    #endregion
    #region State Flags
    /// <summary>
    /// isPlaying lasts from PrepareRound to EndRound. isStarted is set by the player's first draw
    /// or by a restore, and gates the game count, saving and the win check.
    /// </summary>
    private bool isPlaying;
    private bool isStarted = false;
    private bool isFirstRound = true;
    #endregion
    #region Stack Marker
    private aedStaticImage marker;
    #endregion
    #region Round Options
    private CyneRix.CatalystDeluxe.PlayingRuleset ruleset;
    private bool useJokers;
    #endregion
    #region Undo
    /// <summary>
    /// Scores as they stood before the latest undoable draw; UndoLastMove puts them back.
    /// </summary>
    private int undoRoundScore;
    private int undoExchanges;
    private int undoTotalScore;
    #endregion
    #region Last Game
    /// <summary>
    /// Save file shared by SaveGame, LoadGame and RestoreGame.
    /// </summary>
    private string lastGameName = Utils.GetAbsoluteFilePath(StringResourceLoader.LoadString(1966441093));
    #endregion
    #endregion

    #region Constructors
    /// <summary>
    /// Both lists are sized for 54 cards, the deck with jokers that CreateDeck builds. The Tableau
    /// gets the current theme and routes card and deck clicks into this controller before its cards
    /// are reset.
    /// </summary>
    public GameController()
    {
        drawPile = new Stack<int>(54);
        discard = new List<int>(54);
        scorer = new ScoreKeeper();
        cardStack = new Tableau();

        cardStack.SetCardTheme(Rules.GetCardTheme());
        cardStack.AddCardClickHandler(new ActionCallback(OnCardClicked));
        cardStack.AddDeckClickHandler(new EventHandler(OnDeckClicked));
        cardStack.ResetCards();
    }
    #endregion

    #region Methods
    #region State
    public bool IsGameRunning()
    {
        return isPlaying;
    }

    public ScoreKeeper GetScorer()
    {
        return scorer;
    }

    public bool IsTimerRunning()
    {
        return autoDealTimer != null && autoDealTimer.IsEnabled;
    }
    #endregion

    #region Start a Game
    /// <summary>
    /// Order matters here. Stacks must exist before dealing, and CreateDeck fills only the discard
    /// list, which ShuffleDeck then moves onto the draw pile. The deal itself runs later from the
    /// timer, so StartGame returns before any card is on the table.
    /// </summary>
    public void StartGame()
    {
        PrepareRound();

        currentStack = 0;
        stacks = new List<int>[Rules.StackCount()];
        for (int i = 0; i < Rules.StackCount(); i++)
        {
            stacks[i] = new List<int>();
        }

        cardStack.ResetCards();
        CreateDeck();
        ShuffleDeck();
        UpdateScoreboards();
        DealStacks();
    }

    /// <summary>
    /// Every round gets a fresh random source. Only rounds after the first hide the previous cards,
    /// and when the restart setting matches one option they reset the video mode first. Scores,
    /// selections and flags are cleared here; currentStack, hasExchanged and the stacks are left to
    /// the caller.
    /// </summary>
    private void PrepareRound()
    {
        Helpers.Prepare();

        if (isFirstRound)
        {
            isFirstRound = false;
        }
        else
        {
            if (Rules.RestartOption == StringResourceLoader.LoadString(1966443050))
            {
                Session.ResetScreen();
            }
            Session.ClearBoard();
        }

        LoadBackground(Rules.Background);

        ruleset = Rules.GetRuleset();
        useJokers = Rules.UseJokers();

        roundScore = exchanges = totalScore = 0;
        firstControl = secondControl = Layout.NoIndex;
        isPlaying = true;
        isStarted = false;
    }

    /// <summary>
    /// Loads the named image file into a new marker widget, disposing the old one, and falls back
    /// to a default name when the file is missing. While a round is playing the marker is placed
    /// over the current stack; otherwise it is hidden.
    /// </summary>
    public void LoadBackground(string name)
    {
        string path = Utils.GetAbsoluteFilePath(StringResourceLoader.LoadString(1966441116) + name + StringResourceLoader.LoadString(1966441141));

        if (!File.Exists(path))
        {
            LoadBackground(StringResourceLoader.LoadString(1966441030));
            return;
        }

        if (marker != null)
        {
            marker.Dispose();
        }

        marker = new aedStaticImage();
        marker.Create(aedApplication.RootWidget, aedRect.Empty, string.Empty);

        // The loaded surface is converted to the display format with alpha, and the original is
        // freed.
        IntPtr loaded = SdlImage.IMG_Load(path);
        marker.Image = new aedImage(Sdl.SDL_DisplayFormatAlpha(loaded));
        Sdl.SDL_FreeSurface(loaded);

        if (isPlaying)
        {
            PositionMarker();
            return;
        }

        marker.Hide();
    }

    /// <summary>
    /// Centres the marker over the current stack at y = 5. A stack at x 100 with cards 72 wide and
    /// a marker 20 wide gives x = 100 + 36 - 10 = 126. Before the deal reaches stack 0 it does
    /// nothing.
    /// </summary>
    private void PositionMarker()
    {
        if (currentStack < 0)
        {
            return;
        }

        short x = Utils.GetShort(Rules.StackPositions()[currentStack] + Tableau.CardWidth() / 2 - marker.Position.Width / 2);
        marker.SetPos(x, 5);
        marker.Show();
    }
    #endregion

    #region Deck
    private void CreateDeck()
    {
        drawPile.Clear();
        discard.Clear();

        // Fills the discard list with 0..51, or 0..53 when jokers are on, for ShuffleDeck to move
        // onto the draw pile.
        int count = Rules.UseJokers() ? 54 : 52;
        for (int i = 0; i < count; i++)
        {
            discard.Add(i);
        }
    }

    /// <summary>
    /// Blocks for 350 ms after starting the shuffle sound, and refreshes the counts once the
    /// discard list is empty.
    /// </summary>
    private void ShuffleDeck()
    {
        Session.Sound.PlaySound(SoundEffect.Shuffle);
        Sdl.SDL_Delay(350);
        aedApplication.Log.LogMessage(aedLogMessageType.Debug, StringResourceLoader.LoadString(1966441045));

        // move the discarded cards in random order onto the draw pile
        while (discard.Count > 0)
        {
            // Each pick is uniform over the cards still left; with three left it is 0..2.
            int index = Helpers.RandomNext(0, discard.Count - 1);
            drawPile.Push(discard[index]);
            discard.RemoveAt(index);
        }

        UpdateScoreboards();
    }

    private void Discard(int card)
    {
        // With jokers in use and fewer than four non-empty stacks, a joker is not discarded, so it
        // leaves play for the rest of the round.
        if (Rules.UseJokers() && cardStack.GetCards()[card].CardSuit == Suit.Jokers && CountNonEmptyStacks() < 4)
        {
            return;
        }

        discard.Add(card);
    }
    #endregion

    #region Draw Piles
    public void DrawNextCard()
    {
        // Player draws are ignored until every deal tick has run.
        if (autoDealTimerLoops > 0)
        {
            return;
        }

        DrawCard(false);
    }

    /// <summary>
    /// Draws one card onto the current stack, for the deal when dealing is true and for the player
    /// otherwise.
    /// </summary>
    private void DrawCard(bool dealing)
    {
        if (Helpers.IsBusy())
        {
            return;
        }

        if (!isPlaying)
        {
            return;
        }

        #region - deck empty -
        // An empty draw pile is refilled by shuffling the discard list. If that is empty too, the
        // round ends instead of drawing.
        if (drawPile.Count == 0)
        {
            if (discard.Count > 0)
            {
                ShuffleDeck();
            }
            else
            {
                EndGame();
                return;
            }
        }
        #endregion

        #region - initialize -
        if (isPlaying)
        {
            Session.Sound.PlaySound(SoundEffect.Deal);

            // Each deal draw pauses 200 ms. The player's first draw counts a game as played, only
            // once per round because isStarted stays set.
            if (dealing)
            {
                Sdl.SDL_Delay(200);
            }
            else if (!isStarted)
            {
                scorer.CountGame(true, false);
                isStarted = true;
            }
        }

        // reset selected cards
        if (firstControl > Layout.NoIndex)
        {
            // Each cleared selection takes its value back out of roundScore.
            cardStack.GetCards()[firstControl].SetSelected(false);
            roundScore -= cardStack.GetCards()[firstControl].Value;
            firstControl = Layout.NoIndex;
        }

        if (secondControl > Layout.NoIndex)
        {
            cardStack.GetCards()[secondControl].SetSelected(false);
            roundScore -= cardStack.GetCards()[secondControl].Value;
            secondControl = Layout.NoIndex;
        }
        #endregion

        #region - draw card -
        int drawnCard = drawPile.Pop();

        // Outside the deal timer's run, an empty current stack sets the undo widget to frame 2,
        // which UndoLastMove treats as nothing to undo. A non-empty stack instead records the
        // scores to restore and enables undo with frame 0.
        if (!IsTimerRunning())
        {
            if (stacks[currentStack].Count == 0)
            {
                Helpers.SetFrame(StringResourceLoader.LoadString(1966442624), 2);
            }
            else
            {
                undoRoundScore = roundScore;
                undoExchanges = exchanges;
                undoTotalScore = totalScore;
                Helpers.SetFrame(StringResourceLoader.LoadString(1966442624), 0);
            }
        }

        // The stack moves, where allowed, before the card is added, so the card lands on the stack
        // moved to. Setting hasExchanged afterwards lets the next draw move on again.
        AdvanceStack(dealing);

        stacks[currentStack].Add(drawnCard);
        hasExchanged = true;
        #endregion

        #region - final -
        UpdateScoreboards();
        RedrawCurrentStack();

        // with no cards left, the game ends when the last stack offers no move
        if (drawPile.Count == 0 && discard.Count == 0)
        {
            // Only the current stack is tested, with the four triples that wrap through its ends:
            // positions 2,1,0; 1,0,last; 0,last,last-1; and last,last-1,last-2. A stack of fewer
            // than three cards counts as having no move.
            bool noMoves = true;

            if (stacks[currentStack].Count >= 3)
            {
                List<int> stack = stacks[currentStack];
                int last = stack.Count - 1;

                if (noMoves && CanRemove(stack[2], stack[1], stack[0]))
                {
                    noMoves = false;
                }
                if (noMoves && CanRemove(stack[1], stack[0], stack[last]))
                {
                    noMoves = false;
                }
                if (noMoves && CanRemove(stack[0], stack[last], stack[last - 1]))
                {
                    noMoves = false;
                }
                if (noMoves && CanRemove(stack[last], stack[last - 1], stack[last - 2]))
                {
                    noMoves = false;
                }
            }

            if (noMoves)
            {
                EndGame();
            }
        }

        aedApplication.Log.LogMessage(aedLogMessageType.Debug, StringResourceLoader.LoadString(1966441062) + cardStack.GetCards()[drawnCard].ToString());
        #endregion
    }

    /// <summary>
    /// Any earlier deal timer is stopped and disposed first. When hasExchanged is true,
    /// currentStack -1 makes the first deal draw land on stack 0. The deal does not skip empty
    /// stacks, so with 7 stacks the 15 ticks give stack 0 three cards and the others two each.
    /// </summary>
    private void DealStacks()
    {
        if (autoDealTimer != null)
        {
            autoDealTimer.Stop();
            autoDealTimer.TimerAlarm -= new aedEventHandler(OnAutoDealTimer);
            autoDealTimer.Dispose();
            autoDealTimer = null;
        }

        marker.Hide();

        currentStack = -1;
        autoDealTimerLoops = Rules.StackCount() * 2 + 1;

        autoDealTimer = new aedTimer();
        autoDealTimer.AlarmTime = 250;
        autoDealTimer.TimerAlarm += new aedEventHandler(OnAutoDealTimer);

        Sdl.SDL_Delay(200);
        autoDealTimer.Start();
    }

    /// <summary>
    /// Ticks that find a dialog open are skipped without being counted. After the last counted
    /// tick, the timer stops and disposes itself and the marker appears over the current stack.
    /// </summary>
    private void OnAutoDealTimer(object sender, aedEventArgs e)
    {
        if (Helpers.IsBusy())
        {
            return;
        }

        if (autoDealTimerLoops > 0)
        {
            DrawCard(true);
        }

        autoDealTimerLoops--;
        if (autoDealTimerLoops <= 0)
        {
            aedTimer timer = sender as aedTimer;
            timer.Stop();
            timer.TimerAlarm -= new aedEventHandler(OnAutoDealTimer);
            timer.Dispose();

            marker.Show();
            PositionMarker();
        }
    }
    #endregion

    #region Stack Cycling
    /// <summary>
    /// Does nothing while hasExchanged is false, which a Catalyst removal or an undo without a move
    /// leaves. Moving first folds the round into totalScore. The deal steps through every stack in
    /// turn, while player draws skip empty stacks. With all stacks empty that search could not end,
    /// so the exception is thrown first.
    /// </summary>
    private void AdvanceStack(bool dealing)
    {
        advanced = true;

        if (!hasExchanged)
        {
            advanced = false;
            return;
        }

        if (!dealing && isPlaying && CountNonEmptyStacks() == 0)
        {
            throw new Exception(StringResourceLoader.LoadString(1966441083));
        }

        totalScore += roundScore * exchanges;
        exchanges = roundScore = 0;
        UpdateScoreboards();

        do
        {
            currentStack = (currentStack + 1) % stacks.Length;
        }
        while (!dealing && stacks[currentStack].Count == 0);

        if (!dealing)
        {
            PositionMarker();
        }
    }

    /// <summary>
    /// Undoes a move of AdvanceStack by walking back, wrapping from 0 to the last index, to the
    /// nearest non-empty stack. It does nothing when the undone draw had not moved.
    /// </summary>
    private void StepBack()
    {
        if (!advanced)
        {
            return;
        }

        do
        {
            currentStack--;
            if (currentStack < 0)
            {
                currentStack = stacks.Length - 1;
            }
        }
        while (stacks[currentStack].Count == 0);

        PositionMarker();
    }

    private int CountNonEmptyStacks()
    {
        int count = 0;

        for (int i = 0; i < stacks.Length; i++)
        {
            if (stacks[i].Count > 0)
            {
                count++;
            }
        }

        return count;
    }
    #endregion

    #region Scoreboards
    public void Refresh()
    {
        UpdateScoreboards();
    }

    /// <summary>
    /// Writes the round score, exchanges, total score and the pile and discard counts into their
    /// widgets, then toggles the deck widget only when its visibility has to change.
    /// </summary>
    private void UpdateScoreboards()
    {
        aedApplication.Log.LogMessage(aedLogMessageType.Debug, string.Format(StringResourceLoader.LoadString(1966441965), roundScore, exchanges, totalScore));

        Helpers.SetText(StringResourceLoader.LoadString(1966443300), Rules.FormatScore(roundScore));
        Helpers.SetText(StringResourceLoader.LoadString(1966443206), exchanges.ToString());
        Helpers.SetText(StringResourceLoader.LoadString(1966443247), Rules.FormatScore(totalScore));
        Helpers.SetText(StringResourceLoader.LoadString(1966441894), drawPile.Count.ToString());
        Helpers.SetText(StringResourceLoader.LoadString(1966441915), discard.Count.ToString());

        // the deck is only shown while cards are left to draw
        bool deckVisible = aedApplication.RootWidget.FindWidget(StringResourceLoader.LoadString(1966444020)).IsVisible;

        if (drawPile.Count + discard.Count > 0 && !deckVisible)
        {
            aedApplication.RootWidget.FindWidget(StringResourceLoader.LoadString(1966444020)).Show();
            return;
        }

        if (drawPile.Count + discard.Count == 0)
        {
            if (deckVisible)
            {
                aedApplication.RootWidget.FindWidget(StringResourceLoader.LoadString(1966444020)).Hide();
            }
        }
    }
    #endregion

    #region Rules
    /// <summary>
    /// False until two cards are selected; after that, the clicked card has to complete a removable
    /// triple.
    /// </summary>
    private bool CanCompleteSelection(int card)
    {
        if (firstControl == Layout.NoIndex || secondControl == Layout.NoIndex)
        {
            return false;
        }

        return CanRemove(firstControl, secondControl, card);
    }

    /// <summary>
    /// The third card must neighbour the first or the second. A joker makes such a triple
    /// removable; otherwise the values must sum to a multiple of 10, so 4 + 6 + 10 = 20 passes and
    /// 4 + 6 + 5 = 15 fails. Positions come from the current stack's IndexOf.
    /// </summary>
    private bool CanRemove(int first, int second, int third)
    {
        if (!AreAdjacent(first, third) && !AreAdjacent(second, third))
        {
            return false;
        }

        List<int> stack = stacks[currentStack];
        int firstIndex = stack.IndexOf(first);
        int secondIndex = stack.IndexOf(second);
        int thirdIndex = stack.IndexOf(third);
        int last = stack.Count - 1;

        // at least one of the cards has to be at an end of the stack
        if (firstIndex == 0 || secondIndex == 0 || thirdIndex == 0 || firstIndex == last || secondIndex == last || thirdIndex == last)
        {
            if (HasJoker(first, second, third))
            {
                return true;
            }

            return SumValues(first, second, third) % 10 == 0;
        }

        return false;
    }

    private bool SelectionHasJoker(int card)
    {
        return HasJoker(firstControl, secondControl, card);
    }

    private bool HasJoker(int first, int second, int third)
    {
        List<Card> cards = cardStack.GetCards();
        return cards[first].CardSuit == Suit.Jokers || cards[second].CardSuit == Suit.Jokers || cards[third].CardSuit == Suit.Jokers;
    }

    private bool AreAdjacent(int first, int second)
    {
        List<int> stack = stacks[currentStack];
        int last = stack.Count - 1;
        int firstIndex = stack.IndexOf(first);
        int secondIndex = stack.IndexOf(second);

        // In a 6-card stack every position is clickable, so positions 2 and 3 are kept apart. This
        // splits the stack into a top three and a bottom three, as the unclickable middle does in
        // longer stacks.
        if (stack.Count == 6)
        {
            if (firstIndex == 3 && secondIndex == 2 || firstIndex == 2 && secondIndex == 3)
            {
                return false;
            }
        }

        if (firstIndex == secondIndex + 1 || firstIndex == secondIndex - 1)
        {
            return true;
        }

        // the ends of a stack count as neighbours
        if (firstIndex == 0 && secondIndex == last || firstIndex == last && secondIndex == 0)
        {
            return true;
        }

        return false;
    }

    private int SelectionSum(int card)
    {
        return SumValues(firstControl, secondControl, card);
    }

    private int SumValues(int first, int second, int third)
    {
        List<Card> cards = cardStack.GetCards();
        return cards[first].Value + cards[second].Value + cards[third].Value;
    }
    #endregion

    #region Removing Cards
    /// <summary>
    /// roundScore already holds the two selected values, so adding the third completes the triple's
    /// sum. A triple with a joker then takes the whole sum back out: picking 4 and 6 gives 10, a
    /// third card of value v makes 10+v, and subtracting 10+v leaves the score where it was before
    /// the selection. Either way, exchanges grows by one.
    /// </summary>
    private void RemoveSelection(int card)
    {
        Session.Sound.PlaySound(SoundEffect.Select);

        int sum = SelectionSum(card);
        roundScore += cardStack.GetCards()[card].Value;
        exchanges++;

        if (SelectionHasJoker(card))
        {
            roundScore -= sum;
        }

        UpdateScoreboards();

        // The three cards are hidden, taken off the current stack and passed to Discard, which may
        // drop a joker.
        cardStack.HideCard(firstControl);
        cardStack.HideCard(secondControl);
        cardStack.HideCard(card);

        stacks[currentStack].Remove(firstControl);
        stacks[currentStack].Remove(secondControl);
        stacks[currentStack].Remove(card);

        Discard(firstControl);
        Discard(secondControl);
        Discard(card);

        // Emptying every stack ends the round, which EndRound counts as won once the round has
        // started.
        if (CountNonEmptyStacks() == 0)
        {
            EndGame();
            return;
        }

        RedrawCurrentStack();

        // An emptied current stack lets the next draw move on. Under the Catalyst ruleset a
        // non-empty one holds the next draw on this stack. Other rulesets keep hasExchanged as the
        // last draw left it.
        if (stacks[currentStack].Count == 0)
        {
            hasExchanged = true;
        }
        else if (Rules.GetRuleset() == CyneRix.CatalystDeluxe.PlayingRuleset.Catalyst)
        {
            hasExchanged = false;
        }

        // Selections are cleared and undo is disabled, so a removal cannot be undone.
        firstControl = secondControl = Layout.NoIndex;
        Helpers.SetFrame(StringResourceLoader.LoadString(1966442624), 2);
    }
    #endregion

    #region Drawing Stacks
    private void RedrawCurrentStack()
    {
        RedrawStack(currentStack);
    }

    /// <summary>
    /// Lays a stack out top-down from TopMargin. When full spacing would run past maxHeight, the
    /// gaps after the first three cards and before the last three keep full spacing and the gaps
    /// between them shrink. At the fourth card from the end, the last squeezed gap is recalculated
    /// to absorb rounding, capped at CardSpacing.
    /// </summary>
    private void RedrawStack(int index)
    {
        List<int> stack = stacks[index];
        int maxHeight = Rules.ScreenHeight() - Layout.TopMargin - 10;
        bool compress = (stack.Count - 1) * Layout.CardSpacing + Tableau.CardHeight() > maxHeight;

        short y = (short)Layout.TopMargin;
        short spacing = (short)Layout.CardSpacing;

        // squeeze the middle of a long stack so that it fits on the screen
        if (compress)
        {
            // With a screen height of 600, maxHeight is 550. Twenty cards at spacing 30 with
            // CardHeight 96 need 19×30+96 = 666, so the stack is squeezed: fixedHeight is 246 and
            // spacing is floor(304/14) = 21. Gaps 3..15 use 21, the gap after card 16 comes to 550
            // - (246 + 13×21) = 31, capped to 30, and the stack fills 549.
            int fixedHeight = 5 * Layout.CardSpacing + Tableau.CardHeight();
            spacing = Utils.GetShort(Math.Floor((double)(maxHeight - fixedHeight) / (stack.Count - 6)));
        }

        for (int i = 0; i < stack.Count; i++)
        {
            int card = stack[i];
            cardStack.GetCards()[card].MoveTo((short)Rules.StackPositions()[index], y);

            if (compress && i == stack.Count - 4)
            {
                int usedHeight = 5 * Layout.CardSpacing + Tableau.CardHeight() + (stack.Count - 7) * spacing;
                spacing = Utils.GetShort(maxHeight - usedHeight);
                if (spacing > Layout.CardSpacing)
                {
                    spacing = (short)Layout.CardSpacing;
                }
            }

            if (compress && i > 2 && i < stack.Count - 3)
            {
                y += spacing;
            }
            else
            {
                y += (short)Layout.CardSpacing;
            }
        }
    }

    /// <summary>
    /// Reapplies the card theme and resets the cards, then during a round moves every stack's cards
    /// back into place.
    /// </summary>
    public void ReloadLayout()
    {
        cardStack.SetCardTheme(Rules.GetCardTheme());
        cardStack.ResetCards();

        if (!isPlaying)
        {
            return;
        }

        for (int i = 0; i < stacks.Length; i++)
        {
            RedrawStack(i);
        }
    }
    #endregion

    #region Ending a Round
    /// <summary>
    /// FinishRound, CloseRound and EndGame all end up in EndRound; only CloseRound can save and
    /// quit.
    /// </summary>
    public void FinishRound(bool restart)
    {
        EndRound(restart, false);
    }

    public void CloseRound(bool restart, bool saveAndQuit)
    {
        EndRound(restart, saveAndQuit);
    }

    private void EndGame()
    {
        EndRound(false, false);
    }

    /// <summary>
    /// A win needs a started round with every stack empty, and save-and-quit plays no losing sound.
    /// While still playing, the marker is hidden and the round is saved before the final roundScore
    /// × exchanges fold, so the file keeps those two apart. Then undo is disabled and play stops.
    /// </summary>
    private void EndRound(bool restart, bool saveAndQuit)
    {
        bool won = isPlaying && isStarted && CountNonEmptyStacks() == 0;

        if (won)
        {
            scorer.RecordWin(ruleset, useJokers, false, true);
            Session.Sound.PlaySound(SoundEffect.Win);
        }
        else if (!saveAndQuit)
        {
            Session.Sound.PlaySound(SoundEffect.Lose);
        }

        if (isPlaying)
        {
            marker.Hide();

            if (saveAndQuit)
            {
                SaveGame();
            }

            totalScore += roundScore * exchanges;
            roundScore = exchanges = 0;
            UpdateScoreboards();

            Helpers.SetFrame(StringResourceLoader.LoadString(1966442624), 2);
            isPlaying = false;
        }

        // ask for the player's name when the score makes the high score list
        if (!saveAndQuit && Rules.HighScoresEnabled && scorer.IsHighScore(totalScore))
        {
            // The restart flag rides in UserData to OnNameEntered, which shows the high scores in
            // place of the code below.
            aedDialogBox dialog = new aedDialogBox();
            dialog.Caption = Rules.GetText(won ? TextKey.WonCaption : TextKey.LostCaption);
            dialog.Message = Rules.GetText(TextKey.EnterName);
            dialog.DialogStyle = DialogBoxStyle.OkOnly;
            dialog.TextPrompt = true;
            dialog.TextValue = Rules.PlayerName;
            dialog.UserData = restart;
            dialog.StateChanged += new aedEventHandler(OnNameEntered);
            dialog.ShowDialog();
            return;
        }

        // Save-and-quit ends the main loop without showing high scores.
        if (saveAndQuit)
        {
            Session.KeepRunning = false;
            return;
        }

        ShowHighScores(restart, -1, won);
    }

    /// <summary>
    /// Stores the entered name in the settings, adds the high score together with the stack count
    /// and the number of stacks still holding cards, shows the table at the returned rank, then
    /// zeroes totalScore.
    /// </summary>
    private void OnNameEntered(object sender, aedEventArgs e)
    {
        aedDialogBox dialog = sender as aedDialogBox;
        if (dialog == null)
        {
            return;
        }

        Rules.PlayerName = dialog.TextValue;
        Rules.Save();

        bool restart = Utils.GetBool(dialog.UserData);

        dialog.StateChanged -= new aedEventHandler(OnNameEntered);
        dialog.Dispose();

        int rank = scorer.AddHighScore(Rules.PlayerName, totalScore, stacks.Length, CountNonEmptyStacks());
        ShowHighScores(restart, rank, false);

        totalScore = 0;
    }
    #endregion

    #region Input
    private void OnDeckClicked(object sender, EventArgs e)
    {
        DrawNextCard();
    }

    private void OnCardClicked(object sender, CardEventArgs e)
    {
        if (Helpers.IsBusy() || !isPlaying)
        {
            return;
        }

        aedApplication.Log.LogMessage(aedLogMessageType.Debug, StringResourceLoader.LoadString(1966441754) + e.CardIndex + StringResourceLoader.LoadString(1966441766));

        if (!stacks[currentStack].Contains(e.CardIndex))
        {
            return;
        }

        // Position counts from the top card at index 0. In a 10-card stack, only positions 0-2 and
        // 7-9 can be picked.
        int position = stacks[currentStack].IndexOf(e.CardIndex);
        aedApplication.Log.LogMessage(aedLogMessageType.Debug, StringResourceLoader.LoadString(1966441783) + position);

        if (position == -1)
        {
            return;
        }

        // only the three cards at each end of the stack can be picked
        if (position >= 3 && position <= stacks[currentStack].Count - 4)
        {
            return;
        }

        aedApplication.Log.LogMessage(aedLogMessageType.Debug, StringResourceLoader.LoadString(1966441754) + e.CardIndex + StringResourceLoader.LoadString(1966441674));

        Card clicked = cardStack.GetCards()[e.CardIndex];

        // Clicking a selected card unselects it. If it was the first, the second moves up to
        // first, so unselecting a lone first card leaves both empty.
        if (clicked.IsSelected())
        {
            clicked.SetSelected(false);

            if (firstControl == e.CardIndex)
            {
                firstControl = secondControl;
            }
            secondControl = Layout.NoIndex;

            roundScore -= clicked.Value;
            aedApplication.Log.LogMessage(aedLogMessageType.Debug, StringResourceLoader.LoadString(1966441754) + e.CardIndex + StringResourceLoader.LoadString(1966441707));
            Session.Sound.PlaySound(SoundEffect.Select);
        }
        else if (firstControl == Layout.NoIndex)
        {
            firstControl = e.CardIndex;
            cardStack.GetCards()[firstControl].SetSelected(true);
            roundScore += cardStack.GetCards()[firstControl].Value;

            aedApplication.Log.LogMessage(aedLogMessageType.Debug, StringResourceLoader.LoadString(1966441754) + e.CardIndex + StringResourceLoader.LoadString(1966441602));
            Session.Sound.PlaySound(SoundEffect.Select);
        }
        else if (secondControl == Layout.NoIndex)
        {
            // The second card has to neighbour the first. A third click is accepted only when it
            // completes a removable triple; otherwise nothing changes.
            if (!AreAdjacent(firstControl, e.CardIndex))
            {
                return;
            }

            secondControl = e.CardIndex;
            cardStack.GetCards()[secondControl].SetSelected(true);
            roundScore += cardStack.GetCards()[secondControl].Value;

            aedApplication.Log.LogMessage(aedLogMessageType.Debug, StringResourceLoader.LoadString(1966441754) + e.CardIndex + StringResourceLoader.LoadString(1966441630));
            Session.Sound.PlaySound(SoundEffect.Select);
        }
        else if (CanCompleteSelection(e.CardIndex))
        {
            RemoveSelection(e.CardIndex);
        }

        UpdateScoreboards();
    }
    #endregion

    #region Last Game
    /// <summary>
    /// Writes nothing before the round has started, and otherwise replaces any earlier save with a
    /// header, the draw pile, the discard list and one line per stack. RestoreGame splits the
    /// header on '|' and reads roundScore, exchanges, totalScore, stack count, currentStack and
    /// hasExchanged in that order.
    /// </summary>
    public void SaveGame()
    {
        if (!isStarted)
        {
            return;
        }

        if (File.Exists(lastGameName))
        {
            File.Delete(lastGameName);
        }

        StreamWriter writer = File.CreateText(lastGameName);

        writer.WriteLine(string.Format(StringResourceLoader.LoadString(1966441658), roundScore, exchanges, totalScore, stacks.Length, currentStack, hasExchanged));
        // bottom card first, as RestoreGame pushes them back
        writer.WriteLine(JoinIndices(new Stack<int>(drawPile).ToArray()));
        // The discard list and the stacks are written in list order.
        writer.WriteLine(JoinIndices(discard.ToArray()));

        for (int i = 0; i < stacks.Length; i++)
        {
            writer.WriteLine(JoinIndices(stacks[i].ToArray()));
        }

        writer.Close();
    }

    /// <summary>
    /// The trim removes a single character, so the separator string has to be one character long;
    /// RestoreGame splits these lines on ','. An empty array gives an empty line, which RestoreGame
    /// skips.
    /// </summary>
    public string JoinIndices(int[] values)
    {
        string result = string.Empty;

        if (values.Length == 0)
        {
            return result;
        }

        foreach (int value in values)
        {
            result = result + value.ToString() + StringResourceLoader.LoadString(1966441560);
        }

        // drop the trailing separator
        return result.Substring(0, result.Length - 1);
    }

    /// <summary>
    /// Without a save file the player only gets a message, chosen by whether the score file exists.
    /// With one, a yes/no dialog asks whether to resume.
    /// </summary>
    public void LoadGame()
    {
        if (!File.Exists(lastGameName))
        {
            if (!File.Exists(Rules.ScoreFile))
            {
                Helpers.ShowMessage(StringResourceLoader.LoadString(1966444331));
                return;
            }

            Helpers.ShowMessage(StringResourceLoader.LoadString(1966444298));
            return;
        }

        aedDialogBox dialog = new aedDialogBox();
        dialog.Message = Rules.GetText(TextKey.ResumeQuestion);
        dialog.DialogStyle = DialogBoxStyle.YesNo;
        dialog.StateChanged += new aedEventHandler(OnResumeAnswered);
        dialog.ShowDialog();
    }

    private void OnResumeAnswered(object sender, aedEventArgs e)
    {
        aedDialogBox dialog = (aedDialogBox)sender;
        dialog.StateChanged -= new aedEventHandler(OnResumeAnswered);
        dialog.Dispose();

        // Yes restores the round; any other answer deletes the save.
        if ((DialogBoxResult)e.Data == DialogBoxResult.Yes)
        {
            RestoreGame();
            return;
        }

        File.Delete(lastGameName);
        Helpers.ShowMessage(StringResourceLoader.LoadString(1966444298));
    }

    /// <summary>
    /// PrepareRound clears scores and flags before the file overwrites them, and zero deal ticks
    /// let deck clicks draw at once. Draw-pile values are pushed in file order, so the last one
    /// read ends on top, matching SaveGame. A stack whose line is missing stays empty, and each
    /// stack read is redrawn. isStarted is set again after PrepareRound cleared it, and deleting
    /// the file means a save can be resumed only once.
    /// </summary>
    private void RestoreGame()
    {
        PrepareRound();
        cardStack.ResetCards();
        autoDealTimerLoops = 0;

        StreamReader reader = File.OpenText(lastGameName);

        lock (reader)
        {
            string line = reader.ReadLine();
            string[] parts = line.Split('|');

            roundScore = Utils.GetInt(parts[0]);
            exchanges = Utils.GetInt(parts[1]);
            totalScore = Utils.GetInt(parts[2]);
            stacks = new List<int>[Utils.GetInt(parts[3])];
            currentStack = Utils.GetInt(parts[4]);
            hasExchanged = Utils.GetBool(parts[5]);
            drawPile.Clear();
            discard.Clear();

            line = reader.ReadLine();
            if (!Utils.StringIsNullOrEmpty(line))
            {
                foreach (string value in line.Split(','))
                {
                    drawPile.Push(Utils.GetInt(value));
                }
            }

            line = reader.ReadLine();
            if (!Utils.StringIsNullOrEmpty(line))
            {
                foreach (string value in line.Split(','))
                {
                    discard.Add(Utils.GetInt(value));
                }
            }

            for (int i = 0; i < stacks.Length; i++)
            {
                stacks[i] = new List<int>();

                if (!reader.EndOfStream)
                {
                    line = reader.ReadLine();
                    if (!Utils.StringIsNullOrEmpty(line))
                    {
                        foreach (string value in line.Split(','))
                        {
                            stacks[i].Add(Utils.GetInt(value));
                        }
                    }

                    RedrawStack(i);
                }
            }
        }

        reader.Close();

        UpdateScoreboards();
        PositionMarker();
        isStarted = true;

        File.Delete(lastGameName);
    }
    #endregion

    #region Undo
    /// <summary>
    /// Allows one step back only. Frame 2 on the undo widget means nothing to undo; it is set at
    /// startup, after removals, at round end and after a draw from an empty stack. This method sets
    /// it again at the end.
    /// </summary>
    public void UndoLastMove()
    {
        if (((aedAnimatedImage)aedApplication.RootWidget.FindWidget(StringResourceLoader.LoadString(1966442624))).CurrentFrame == 2)
        {
            return;
        }

        if (firstControl > Layout.NoIndex)
        {
            cardStack.GetCards()[firstControl].SetSelected(false);
            roundScore -= cardStack.GetCards()[firstControl].Value;
            firstControl = Layout.NoIndex;
        }

        if (secondControl > Layout.NoIndex)
        {
            cardStack.GetCards()[secondControl].SetSelected(false);
            roundScore -= cardStack.GetCards()[secondControl].Value;
            secondControl = Layout.NoIndex;
        }

        // put the last drawn card back on the draw pile
        int card = stacks[currentStack][stacks[currentStack].Count - 1];
        // The drawn card was appended at the end of the current stack, so the last entry is the
        // one returned to the pile.
        stacks[currentStack].Remove(card);
        drawPile.Push(card);
        cardStack.GetCards()[card].Hide();

        RedrawCurrentStack();

        // If the draw had stayed on its stack, the next draw is held there again. If it had moved,
        // StepBack returns to the stack it came from.
        if (!advanced)
        {
            hasExchanged = false;
        }

        StepBack();

        // Scores go back to the snapshot taken before the draw, dropping any selection changes
        // since then.
        roundScore = undoRoundScore;
        exchanges = undoExchanges;
        totalScore = undoTotalScore;

        UpdateScoreboards();
        Helpers.SetFrame(StringResourceLoader.LoadString(1966442624), 2);
    }
    #endregion

    #region Cleanup
    /// <summary>
    /// Ends with aedApplication.Dispose, so disposing the controller also shuts down the widget
    /// toolkit. Session.Stop calls it before closing audio and SDL.
    /// </summary>
    public void Dispose()
    {
        if (autoDealTimer != null)
        {
            autoDealTimer.Dispose();
        }

        if (cardStack != null)
        {
            cardStack.RemoveCardClickHandler(new ActionCallback(OnCardClicked));
            cardStack.RemoveDeckClickHandler(new EventHandler(OnDeckClicked));
            cardStack.Dispose();
            cardStack = null;
        }

        discard.Clear();
        drawPile.Clear();

        aedApplication.Dispose();
    }
    #endregion
    #endregion
}
#endregion
