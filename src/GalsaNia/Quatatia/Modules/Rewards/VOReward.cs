namespace GalsaNia.Quatatia.Modules.Rewards
{
    using GalsaNia.Quatatia.Modules.Cards;
    using GalsaNia.Quatatia.Modules.Tasks;
    
    /// <summary>
    /// Represents a reward.
    /// </summary>
    public class VOReward
    {
        #region Public Properties

        /// <summary>
        /// Gets the type.
        /// </summary>
        public RewardType Type { get; set; }

        #endregion Public Properties

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
        public override string ToString()
        {
            return "General Reward";
        }
    }

    /// <summary>
    /// Represents a reward of a card given to the player.
    /// </summary>
    public class CardReward : VOReward
    {
        #region Public Properties

        /// <summary>
        /// Gets the value of the reward.
        /// </summary>
        public VOCard Value { get; set; }

        #endregion Public Properties

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
        public override string ToString()
        {
            return "CardReward: " + this.Value.Id;
        }
    }

    /// <summary>
    /// Represents a reward of a <see cref="VOUserMiniTask"/> given to the player.
    /// <remarks>Used to display the miniquests as saved in DB / The Playercard.</remarks>
    /// </summary>
    public class UserTaskReward : VOReward
    {
        #region Public Properties

        /// <summary>
        /// Gets the value of the reward.
        /// </summary>
        public VOUserMiniTask Value { get; set; }

        #endregion Public Properties

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
        public override string ToString()
        {
            return "UserTaskReward: " + this.Value.Id;
        }
    }

    /// <summary>
    /// Represents a reward of an int given to the player.
    /// </summary>
    public class IntReward : VOReward
    {
        #region Public Properties

        /// <summary>
        /// Gets the value of the reward.
        /// </summary>
        public int Value { get; set; }

        #endregion Public Properties

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
        public override string ToString()
        {
            return "IntReward: " + this.Value;
        }
    }
    
    /// <summary>
    /// Represents a reward of a string given to the player.
    /// </summary>
    public class StringReward : VOReward
    {
        #region Public Properties

        /// <summary>
        /// Gets the value of the reward.
        /// </summary>
        public string Value { get; set; }

        #endregion Public Properties

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return "StringReward: " + this.Value;
        }
    }

    /// <summary>
    /// Represents a random gift of a reward given to the player.
    /// </summary>
    public class GiftReward : VOReward
    {
        #region Public Properties

        /// <summary>
        /// Gets the value of the reward.
        /// It consists of an int for card type and the id of the card available in the user's position in the collection.
        /// </summary>
        public int[] Value { get; set; }

        #endregion Public Properties

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return "GiftReward: " + this.Value[0] + "," + this.Value[1];
        }
    }
}
