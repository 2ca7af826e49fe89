/*
 * Base class for per-item hooks: every hook is a no-op except the use and cancel hooks, which send
 * RPCA_PlayRemove to all clients with the start or stop animation name.
 */
namespace BetterVisualCues.MeshPatch
{
    public class ItemPatch
    {
        public virtual string ItemName { get { return ""; } }
        /// <summary>
        /// Subclasses compare against the literal names rather than these properties, so overriding
        /// them changes only the RPCs sent here.
        /// </summary>
        public virtual string startAnimName { get { return "A_Scout_Use_Item"; } }
        public virtual string stopAnimName { get { return "A_Scout_Land"; } }
        public virtual void Created(Item __instance) { }
        public virtual void BeingUsed(Item __instance)
        {
            // The RPC is sent only while castProgress is below 0.15, the early part of a cast;
            // RpcTarget.All includes this client.
            if (__instance.castProgress < 0.15f)
                __instance.holderCharacter.view.RPC("RPCA_PlayRemove", Photon.Pun.RpcTarget.All, new object[]
                {
                    startAnimName,
                    false
                });
        }
        public virtual void UsedFinished(Item __instance) { }
        public virtual void CancelUsed(Item __instance)
        {
            __instance.holderCharacter.view.RPC("RPCA_PlayRemove", Photon.Pun.RpcTarget.All, new object[]
            {
                stopAnimName,
                false
            });
        }
        public virtual void SecondaryBeingUsed(Item __instance) { }
        public virtual void SecondaryCancelUsed(Item __instance) { }
        public virtual void ItemDataUpdate(ItemInstanceData instanceData, Item __instance) { }
        public virtual void AnimationUpdated(string emoteName, CharacterAnimations __instance) { }
        public virtual void AnimationTick() { }
    }
}
