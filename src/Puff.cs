/*
 * Animates a pooled dust puff's scale. It eases from m_startScale to m_targetScale, wobbles around
 * the target with a decaying cosine, and is queued back to PoolManager when the wobble ends or
 * m_puffTime seconds pass. resetPoolable, called by PoolManager.make and by doPuff, restarts that
 * animation. The static helpers spawn puffs, cones and other effects by resource name through the
 * pool, and everything does nothing while noPuffs is true.
 */
using System;
using UnityEngine;

public class Puff :Poolable {
    
    public bool m_isSpinner;
    
    public static bool noPuffs{
        get{
            return GameManager.liteMode;
        }
    }
    
    public bool m_doesScale = true;
    public bool m_rough = true;
        
    public float m_targetScale = 0.98f;
    public float m_startScale = 1f;
    public float m_puffTime = 20;
    public float m_Speed = 4f;
    private float _initialDistance;
        
    private float _counter;
    private int _sign = 1;
    private float _velo = 1;
    
    private bool _finished;
    private bool _ticked;

    float _outScale = 1;
	
	public Renderer subObjectRenderer;
	
    private float _endTime;

    void Update(){
        if(noPuffs){return;}
        
        if (Time.time > _endTime) {
            PoolManager.unMake(this.gameObject);
        } else {
            
            if(m_doesScale){
                
                if (m_isSpinner) {
                    _outScale +=  (2 *m_startScale - _outScale) * Time.deltaTime ;
                    transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y +  Time.deltaTime, 0);
                }
                
                if (!_finished) {
                    
                    // Phase one advances per frame, not per second; with m_Speed 4 it reaches 90
                    // degrees after 23 frames.
                    if (!_ticked) {
                        _counter += m_Speed;
                        if(_counter > 90){
                            _ticked = true;
                            _counter = 90;
                            _velo = 10 * m_Speed ;
                        }
                        // At counter 0, cos is 1 and the scale equals m_startScale; at 90, cos is
                        // 0 and it equals m_targetScale.
                        float dv = Mathf.Cos( _counter * Mathf.Deg2Rad);
                        
                        float dvv = dv * _initialDistance;
                        
                        _outScale = m_targetScale - dvv;
                    }else{
                        // Phase two runs the counter from 90 to 450 at 8 per frame (45 frames with
                        // m_Speed 4). _velo starts at 40 and shrinks by 6% per frame.
                        _counter += 2 *  m_Speed;
                        _velo *= 0.94f;
                        
                        
                        _outScale = m_targetScale + Mathf.Cos( _counter * Mathf.Deg2Rad) * _velo*_sign;
                        
                        if (_counter >= 450 ) {
                            _counter = 450;
                            _finished = true;
                        }
                    }
                    // The 0.01 factor maps an _outScale of 1 to a local scale of 0.01.
                    transform.localScale = Vector3.one * _outScale * 0.01f;
                } else {
                    PoolManager.unMake(this.gameObject);
                }
            }
        }
    }
    public override void resetPoolable ()
    {
        base.resetPoolable ();
        _outScale = m_startScale;
        transform.localScale = Vector3.one * _outScale * 0.01f;
        
        _endTime = Time.time + m_puffTime;
        transform.eulerAngles = new Vector3(0,UnityEngine.Random.value * 360f, 0);
        
        _velo = 0;
        _counter = 0;
        // Defaults give 0.98 - 1 = -0.02, so _sign is -1; turning m_rough off flips the wobble's
        // direction.
        _initialDistance = m_targetScale - m_startScale;
        if (_initialDistance < 0) {
            _sign = -1;
        }else{
            _sign = 1;
        }
        
        if (!m_rough) {
            _sign *=-1 ;
        }
        
        _ticked = false;
        _finished = false;
    }
    
    private static float rVal () {
        // Each component lies between -0.62 and 0.62, so makeManyPuffs scatters four puffs within
        // that box.
        return (UnityEngine.Random.value-0.5f) *1.24f;
    }
    private static Vector3 rVec () {
        return new Vector3(rVal(), rVal(), rVal());
    }
    public static void makeManyPuffs(Vector3 inPos, bool red = false){
        if(noPuffs){return;}
        for(int i=0; i < 4; i++){
            makePuff(inPos + rVec(),red);
        }
    }

    public static void makePuff (Vector3 inPos, bool red = false){
        if(noPuffs){return;}
        GameObject p = PoolManager.make ("puff_source" + (red ? "_red" : String.Empty));
        p.transform.position = inPos;
        p.transform.parent = GameManager.Instance.gameObject.transform;
        p.GetComponent<Puff>().doPuff(inPos);
    }
    
    public static void makeCar (Vector3 inPos, Vector3 inDirection, Vector3 inRotation, Material[] inMaterials) {
        if(noPuffs){return;}
        // "car_source" and "puff_spin_wide" aren't in the pool's name list, so make loads them
        // from Resources every time.
        GameObject p = PoolManager.make ("car_source");
        Puff pp = p.GetComponent<Puff>();
        pp.doPuff(inPos);
        pp.subObjectRenderer.materials = inMaterials;
        p.transform.position = inPos;
        p.GetComponent<Rigidbody>().velocity = inDirection;
        p.GetComponent<Rigidbody>().angularVelocity = inRotation;
    }

    
    public static void makeCone (Vector3 inPos, Vector3 inDirection, Vector3 inRotation) {
        if(noPuffs){return;}
        GameObject p = PoolManager.make ("cone_source");
        FlyingCone pp = p.GetComponent<FlyingCone>();
        pp.doBlip(inPos,inDirection,inRotation);
    }
    
    public static void makePuffWide (Vector3 inPos, Vector3 inForwardVector) {
        if(noPuffs){return;}
        GameObject p = PoolManager.make ("puff_spin_wide");
        p.transform.position = inPos;
        p.GetComponent<Puff>().doPuff(inPos);
        p.transform.forward = inForwardVector;
    }

    public static void makePuffBus (Vector3 inPos, Quaternion inRotation) {
        if(noPuffs){return;}
        for (int i = 0; i < 8; i++) {
            makePuff(inPos + rVec() *2);
        }
    }




    /// <summary>
    /// Callers set the position themselves; this only restarts the scale animation.
    /// </summary>
    public void doPuff (Vector3 inPos){
        resetPoolable();
    }
}
