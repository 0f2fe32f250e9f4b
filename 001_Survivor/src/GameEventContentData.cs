/*
 * Holds one configured game-event effect as editor data: an event kind and a function stored as
 * name strings, plus an optional amount, rarity list, card reference, character-flag reference and
 * card-type list. Odin Inspector attributes call the private predicates to pick dropdown choices
 * and decide which fields appear, so only the inputs used by the chosen event and function are
 * shown. The public Validate methods and IsFunctionOk reuse the same predicates: each returns true
 * when its field isn't needed and checks the field otherwise. The enum properties convert the
 * stored strings on every read, so every predicate depends on _gameEvent and _function.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrabeVan;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Survivor
{
  [Serializable]
  public struct GameEventContentData
  {
    #region Content

    /// <summary>
    /// Stored as the enum name so it can be picked from a string dropdown; gameEvent converts it
    /// back each time it is read.
    /// </summary>
    [SerializeField, ValueDropdown("GetContentEnum")]
    public string _gameEvent;
    [SerializeField, ValueDropdown("GetFunctionEnum"), ShowIf("IsShowFunction")]
    public string _function;
    [ShowIf("IsNeedValue")]
    public float value;

    [ValueDropdown("GetEnum", IsUniqueList = true),
    ShowIf("IsNeedCardRare")]
    [SerializeField] public CardRare[] cardRares;

    [SerializeField, ShowIf("IsNeedCardDataRef")]
    public AddableCardData cardDataRef;

    [SerializeField, ShowIf("IsNeedCharacterFlagDataRef")]
    public AddableCharacterFlagData charaFlagDataRef;

    [SerializeField, ValueDropdown("GetEnum"), ShowIf("IsNeedCardType")]
    public CardType[] cardTypes;

    public GameEventContent gameEvent => _gameEvent.ToEnum<GameEventContent>();

    #endregion

    #region ValidateContent

    private IEnumerable<string> GetContentEnum()
    {
      return Enum.GetNames(typeof(GameEventContent));
    }

    public GameEventContentFunction function => _function.ToEnum<GameEventContentFunction>();

    private bool IsShowFunction()
    {
      // The function field also stays visible while its value is invalid, even when no function
      // applies (for example None with a leftover function string), so it can still be seen and
      // cleared.
      return GetFunctionEnum().Any() || !IsFunctionOk();
    }

    public bool IsFunctionOk()
    {
      // None and ExitLoop take no function, so only a null or empty string passes for them.
      if (gameEvent == GameEventContent.None || gameEvent == GameEventContent.ExitLoop)
      {
        return string.IsNullOrEmpty(_function);
      }

      // For any other event the string must match a name from GetFunctionEnum; an event with no
      // case there yields an empty list, so every value fails, including empty.
      return GetFunctionEnum().Contains(_function);
    }

    /// <summary>
    /// Maps each event kind to its allowed functions; for example Hp yields Add and Sub, and
    /// CloneCard yields only Select.
    /// </summary>
    private IEnumerable<string> GetFunctionEnum()
    {
      var list = new List<GameEventContentFunction>();

      switch (gameEvent)
      {
        case GameEventContent.Hp:
        case GameEventContent.HpMaxPercent:
        case GameEventContent.HpCurrentPercent:
        case GameEventContent.HpMax:
        case GameEventContent.Money:
          list.Add(GameEventContentFunction.Add);
          list.Add(GameEventContentFunction.Sub);
          break;

        case GameEventContent.MoneyPercent:
          list.Add(GameEventContentFunction.Sub);
          break;

        case GameEventContent.AddCard:
        case GameEventContent.AddEquipments:
        case GameEventContent.AddItems:
          list.Add(GameEventContentFunction.Add);
          list.Add(GameEventContentFunction.Random);
          list.Add(GameEventContentFunction.AddByPreRandom);
          break;

        case GameEventContent.LevelupCard:
          list.Add(GameEventContentFunction.Select);
          list.Add(GameEventContentFunction.Random);
          break;

        case GameEventContent.RemoveCard:
          list.Add(GameEventContentFunction.Select);
          list.Add(GameEventContentFunction.Random);
          list.Add(GameEventContentFunction.RandomByCardType);
          break;

        case GameEventContent.EquipmentLeft:
        case GameEventContent.EquipmentRight:
          list.Add(GameEventContentFunction.Sub);
          break;

        case GameEventContent.AddCharacterFlag:
          list.Add(GameEventContentFunction.Add);
          break;

        case GameEventContent.CloneCard:
          list.Add(GameEventContentFunction.Select);
          break;
      }

      // Returned as names so they match the stored _function string and the dropdown entries.
      return list.Select(o => o.ToString());
    }

    private bool IsNeedValue()
    {
      switch (gameEvent)
      {
        case GameEventContent.Hp:
        case GameEventContent.Money:
        case GameEventContent.HpMaxPercent:
        case GameEventContent.HpCurrentPercent:
        case GameEventContent.HpMax:
        case GameEventContent.MoneyPercent:
          return true;
        case GameEventContent.LevelupCard:
        case GameEventContent.RemoveCard:
          // For level-up or removal only a random pick needs an amount; Select uses cardDataRef
          // instead.
          if (function == GameEventContentFunction.Random)
          {
            return true;
          }

          break;
      }

      return false;
    }

    public bool ValidateValue()
    {
      if (!IsNeedValue())
      {
        return true;
      }

      // Zero and negative amounts are rejected, so even a Sub amount is positive and the direction
      // comes from the function.
      if (value <= 0)
      {
        return false;
      }

      return true;
    }

    private bool IsNeedCardRare()
    {
      switch (gameEvent)
      {
        case GameEventContent.AddCard:
          // For AddCard only AddByPreRandom needs rarities; Add and Random do not.
          if (function == GameEventContentFunction.AddByPreRandom)
          {
            return true;
          }

          break;

        case GameEventContent.LevelupCard:
        case GameEventContent.RemoveCard:
          switch (function)
          {
            case GameEventContentFunction.Random:
            case GameEventContentFunction.AddByPreRandom:
              return true;
          }

          break;
      }

      return false;
    }

    public bool ValidateCardRares()
    {
      if (!IsNeedCardRare())
      {
        return true;
      }

      // A null array and an empty array both fail, so at least one rarity must be chosen when
      // rarities are needed.
      if (cardRares == null)
      {
        return false;
      }

      if (cardRares.Length == 0)
      {
        return false;
      }

      return true;
    }


    public bool IsNeedCardDataRef()
    {
      if (gameEvent == GameEventContent.AddCard || gameEvent == GameEventContent.LevelupCard || gameEvent == GameEventContent.RemoveCard)
      {
        // Select on AddCard, LevelupCard or RemoveCard, or Add on AddCard, needs a card reference;
        // RemoveCard with Random, for example, needs none.
        if (function == GameEventContentFunction.Select || (gameEvent == GameEventContent.AddCard && function == GameEventContentFunction.Add))
        {
          return true;
        }
      }

      return false;
    }

    public bool ValidateCardDataRef()
    {
      if (!IsNeedCardDataRef())
      {
        return true;
      }

      // The reference is checked before its members are read, then its cardData, then a positive
      // amount.
      if (cardDataRef == null)
      {
        return false;
      }

      if (cardDataRef.cardData == null)
      {
        return false;
      }

      if (cardDataRef.amount <= 0)
      {
        return false;
      }

      return true;
    }

    private bool IsNeedCharacterFlagDataRef()
    {
      // The flag reference is shown only for AddCharacterFlag with Add, the one function that
      // event offers.
      if (gameEvent == GameEventContent.AddCharacterFlag)
      {
        if (function == GameEventContentFunction.Add)
        {
          return true;
        }
      }

      return false;
    }

    private bool IsNeedCardType()
    {
      // Card types are shown only for RemoveCard with RandomByCardType.
      if (gameEvent == GameEventContent.RemoveCard)
      {
        if (function == GameEventContentFunction.RandomByCardType)
        {
          return true;
        }
      }

      return false;
    }
    #endregion
  }
}
