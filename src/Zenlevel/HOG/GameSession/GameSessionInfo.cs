/*
 * Holds the data of one game session: its settings VO, the previous score, the score breakdown and
 * an optional session timer. StartTimer decides whether this object owns a game-time timer, based
 * on the mode type and the session duration.
 */
using Zenlevel.HOG.GameMode;

namespace Zenlevel.HOG.GameSession
{
    public class GameSessionInfo
    {
        public GameSessionInfo(GameSessionVO sessionVO)
        {
            SessionVO = sessionVO;
        }

        public long PreviousScore
        {
            get;
            set;
        }

        public GameSessionVO SessionVO
        {
            get;
            set;
        }

        public ScoreBreakdownVO ScoreBreakdownVO
        {
            get;
            set;
        }

        public HOGTimer SessionTimer { get; set; }

        /// <summary>
        /// TimeLimit modes return at once and leave any existing timer untouched. A positive
        /// duration creates and starts a new game-time timer, while zero or a negative value stops
        /// and drops the current one.
        /// </summary>
        public void StartTimer()
        {
            if (GameModeHasOwnTimer())
            {
                return;
            }

            if (SessionVO.SessionDuration > 0f)
            {
                SessionTimer = new HOGTimer(SessionVO.SessionDuration, true);
                SessionTimer.HOGTimerType = HOGTimerType.GameTime;
                SessionTimer.Start();
            }
            else if (SessionTimer != null)
            {
                SessionTimer.Stop();
                SessionTimer = null;
            }
        }

        /// <summary>
        /// Only the TimeLimit mode counts as handling its own timing.
        /// </summary>
        private bool GameModeHasOwnTimer()
        {
            return SessionVO.HOGGameModeType == HOGGameModeType.TimeLimit;
        }
    }
}
