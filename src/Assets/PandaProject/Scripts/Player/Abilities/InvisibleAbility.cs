/*
 * Timed ability that marks the player invisible and gives the first active SkinnedMeshRenderer
 * under the player's animator the supplied material, restoring both when the duration runs out.
 */
using EvnoLor.Player.Abilities;
using UnityEngine;
using UnityEngine.Playables;

namespace EvnoLor.Player.Abilities
{
    public class InvisibleAbility : AbilityBase
    {
        public override EAbilityId Id => EAbilityId.Invisible;

        public InvisibleAbility(float duration, Material material, PlayableAsset playableAsset) : base(playableAsset)
        {
            _duration = duration;
            _material = material;
        }

        public override void OnStart(PlayerController player, AbilitySystem system)
        {
            base.OnStart(player, system);
            Ability();
        }

        public override void OnEnd()
        {
            base.OnEnd();
            player.states.isVisible = true;
            _renderer.material = _recoveryMaterial;
        }

        public override void OnUpdate(float deltaTime)
        {
            _duration -= deltaTime;
        }

        public override void Ability()
        {
            player.states.isVisible = false;
            _renderer = player.anim.GetComponentInChildren<SkinnedMeshRenderer>(false);
            // The material in place at start is kept so OnEnd can put it back. Because AddAbility
            // ends an old instance first, an ability added again captures the restored original.
            _recoveryMaterial = _renderer.material;
            _renderer.material = _material;
        }

        public override bool IsFinished()
        {
            return _duration <= 0f;
        }

        private float _duration;

        private Material _material;

        private Material _recoveryMaterial;

        private Renderer _renderer;
    }
}
