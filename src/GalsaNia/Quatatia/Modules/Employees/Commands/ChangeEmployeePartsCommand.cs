/*
 * Gives an employee a fresh set of body parts, preferring the variants least used by other
 * employees of the same gender and life phase. It then plays a focus, particle and happy-animation
 * sequence and reports the employee id and the chosen parts as transfer data. ExecuteCommand fills
 * _parts and assigns it to the employee. AddTransferData reads that list, which stays null until
 * execution has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.Items.Equipment.Clothing;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Employees.Commands
{
  public class ChangeEmployeePartsCommand : AbstractCommand
  {

    private List<string> _parts;

    private IEmployee _employee;

    private GameEntity _entity;

    public ChangeEmployeePartsCommand(IEmployee employee, GameEntity entity)
    {
      this._employee = employee;
      this._entity = entity;
    }
    
    public override string CommandName
    {
      get
      {
        return "setEmployeeParts";
      }
    }
    
    protected override void ExecuteCommand()
    {
      this.ChangeBodyParts();
    }

    private void ChangeBodyParts()
    {
      // Usage tally per part id across every employee sharing this employee's life phase and
      // gender, the employee itself included.
      Dictionary<string, int> counts = new Dictionary<string, int>();

      IEnumerable<IEmployee> employees = _employeeManager.GetEmployees().Where(e => e.LifePhase == _employee.LifePhase);
      foreach (IEmployee employee in employees) {
        if (employee.Gender == _employee.Gender) {
          foreach (string part in employee.Parts) {
            if (counts.ContainsKey(part)) {
              counts[part]++;
            }
            else {
              counts.Add(part, 1);
            }
          }
        }
      }

      IEnumerable<BodyPartDefinition> definitions = _employeeManager.GetBodyPartDefinitions().Where(e => e.Gender == _employee.Gender);
      _parts = new List<string>();
      foreach (BodyPartDefinition definition in definitions) {
        string candidate = string.Empty;
        int minimumCount = int.MaxValue;
        // Only variants with no clothing category whose phase range contains the employee's life
        // phase compete; if none qualify, an empty string is added for that definition.
        foreach (BodyPartVariant variant in definition.Variants.Where(v => v.Category == ClothingType.None)) {
          if (variant.MinPhase > _employee.LifePhase || variant.MaxPhase < _employee.LifePhase) {
            continue;
          }
          int count = counts.ContainsKey(variant.Id) ? counts[variant.Id] : 0;
          // The lowest count wins, and a tie with the current best replaces it on a coin flip.
          // Example: counts A=2, B=0, C=0 pick B over A, then C replaces B half the time.
          if (count == minimumCount && UnityEngine.Random.Range(0f, 1f) > 0.5f) {
            candidate = variant.Id;
            minimumCount = count;
          }
          else if (count < minimumCount) {
            candidate = variant.Id;
            minimumCount = count;
          }
        }
        _parts.Add(candidate);
      }
      _employee.Parts = _parts;

    }

    protected override IEnumerator PlayExecutionEffects()
    {
      _messageBus.Publish(new FocusMessage(_entity.Spatial.Cell, this, true));
      GameObject rend = (this._entity.Renderer as MeshRenderModule).PrefabInstance.gameObject;
      // The effect spawns at the renderer's world position, falling back to the origin.
      Vector3 objectPosition = new Vector3(0.0f, 0.0f, 0.0f);
      if (rend != null)
      {
        objectPosition = rend.transform.position;
      }

      ParticleVisualEffect effect = new ParticleVisualEffect(objectPosition, new Vector3(0.0f, 1f, 0.0f), "ManaStrikeExplosion", null);

      _messageBus.Publish(new EffectMessage(this, effect));
      // The state change and animation come after the 0.8 s wait so they follow the explosion; the
      // final 2 s wait extends the coroutine while the animation plays.
      yield return (object) new WaitForSeconds(0.8f);
      _messageBus.Publish(new EntityStateChangedMessage((object) this, this._entity));
      
      this._entity.GetModule<AgentModule>().InterruptedCurrentJob(new SpecialAnimationJob("happy", false, Camera.main));
      yield return (object) new WaitForSeconds(2f);
    }
    
    protected override void AddTransferData(System.Collections.Generic.Dictionary<string, object> data)
    {
      data.Add("employee_id", this._employee.Id);
      data.Add("parts", this._parts);
    }
  }
}
