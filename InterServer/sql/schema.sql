-- Database of the warehouse and order system: the tables and views that the client's models
-- name (type name = table or view, property = column) and the functions that its windows and
-- the server call by name.

-- SQL Server's two-argument isnull, as the server's own SQL uses it.
create function isnull(anyelement, anyelement) returns anyelement
    language sql immutable as 'select coalesce($1, $2)';
create function isnull(text, integer) returns text
    language sql immutable as 'select coalesce($1, $2::text)';

-- 产品号档案
create table l_goods (
    goodsid serial primary key,
    code text,
    name text,
    specs text,
    enname text
);

-- BOM: a head row has parentid 0; every other row's parentid is the autoid of the row it belongs to.
create table bom (
    autoid serial primary key,
    parentid integer default 0,
    item integer default 0,
    goodsid integer default 0,
    vsion text,
    makecode text,
    qty numeric default 0,
    nqty numeric default 0,
    dqty numeric default 0,
    price numeric default 0,
    materialprice numeric default 0,
    costprice numeric default 0,
    remark1 text,
    remark2 text,
    remark3 text,
    remark4 text,
    remark5 text,
    remark6 text,
    createtime timestamp default now()
);

-- A new BOM staged by the client: the row with parentid 999 is the head.
create table bom_now (like bom including defaults);
alter table bom_now drop column autoid;

create view view_bom_parent as
select b.autoid, b.parentid, b.vsion, b.goodsid, g.code, g.name, g.specs,
       b.price, b.materialprice, b.costprice,
       b.remark1 as reamrk1, b.remark2 as reamrk2, b.remark3 as reamrk3,
       b.remark4 as reamrk4, b.remark5 as reamrk5, b.remark6 as reamrk6, b.createtime
from bom b left join l_goods g on g.goodsid = b.goodsid
where b.parentid = 0;

create view view_bom_child as
select b.autoid, b.parentid, b.item, b.vsion, b.goodsid, g.code, g.name, g.specs,
       b.qty, b.nqty, b.dqty, b.price, b.materialprice, b.costprice,
       b.remark1 as reamrk1, b.remark2 as reamrk2, b.remark3 as reamrk3,
       b.remark4 as reamrk4, b.remark5 as reamrk5, b.remark6 as reamrk6, b.createtime
from bom b left join l_goods g on g.goodsid = b.goodsid
where b.parentid <> 0;

-- 订单流水表
create table wh_ordercode (
    autoid serial primary key,
    billcode text not null,
    ordername text,
    itemcount integer default 0,
    outcount integer default 0,
    remark1 text,
    remark2 text,
    createtime timestamp default now()
);

-- 订单excel原表
create table wh_order (
    autoid serial primary key,
    codeid integer default 0,
    contract text,
    "group" text,
    material text,
    shorttext text,
    componentno text,
    componenttext text,
    childper numeric default 0,
    execqty numeric default 0,
    boxnumber text,
    notes text,
    vsion text,
    isextend integer default 0,
    ischange integer default 0,
    remark text,
    remark1 text,
    remark2 text,
    createtime timestamp default now()
);

-- The new version of an order, staged by the client for comparison.
create table wh_now_order (like wh_order including defaults including indexes);

-- Change records: the lines of an order as they stood, numbered by orderitems.
create table wh_node_order (
    orderitems integer default 0,
    like wh_order including defaults including indexes
);

create view v_wh_order as
select o.*, c.billcode, o.childper - o.execqty as enableqty
from wh_order o left join wh_ordercode c on c.autoid = o.codeid;

create view v_wh_node_order as
select n.orderitems, n.codeid as autoid, c.billcode, c.ordername,
       count(*)::integer as itemqty, to_char(min(n.createtime), 'YYYY-MM-DD') as date_only
from wh_node_order n join wh_ordercode c on c.autoid = n.codeid
group by n.orderitems, n.codeid, c.billcode, c.ordername;

-- 物料需求
create table wh_material (
    autoid serial primary key,
    billcode text,
    orderautoid integer default 0,
    orderbillcode text,
    ordercontract text,
    ordercode text,
    orderenname text,
    goodsid integer default 0,
    code text,
    name text,
    specs text,
    unitname text,
    traderid integer default 0,
    tradername text,
    orderqty numeric default 0,
    isextend integer default 0,
    remark1 text,
    remark2 text,
    createtime timestamp default now(),
    sdbillcode text
);

-- The material lines picked for purchase orders.
create table wh_now_material (
    autoid integer
);

-- 采购订单
create table p_order (
    billid integer primary key,
    billcode text,
    billdate timestamp,
    billstate integer default 0,
    traderid integer default 0,
    ctraderid integer default 0,
    empid integer default 0,
    opid integer default 0,
    remark text,
    userdef2 text
);

create table p_orderdetail (
    billid integer,
    itemno integer,
    disc integer default 0,
    goodsid integer default 0,
    unitid integer default 0,
    storeid integer default 0,
    price numeric default 0,
    quantity numeric default 0,
    taxrate integer default 0,
    amount numeric default 0,
    lcprice numeric default 0,
    lcunitprice numeric default 0,
    lctaxprice numeric default 0,
    lctaxamt numeric default 0,
    lcgoodsamt numeric default 0,
    lcamount numeric default 0,
    unitquantity numeric default 0,
    unitprice numeric default 0,
    unitqty1 numeric default 0,
    taxamt numeric default 0,
    goodsamt numeric default 0,
    taxprice numeric default 0,
    origprice numeric default 0,
    origtaxprice numeric default 0,
    primary key (billid, itemno)
);

-- The functions, called by name with named arguments (select * from name(arg => value, …)).

-- The BOM of goods code and version: its head row, then every row below it, parents first.
create function getbom(goodscode text, vsion text)
returns table(autoid integer, parentid integer, goodsid integer, code text, name text, specs text, vsion text, qty numeric)
language sql as $$
    with recursive t as (
        select b.autoid, b.parentid, b.goodsid, b.vsion, b.qty, 0 as depth
        from bom b join l_goods g on g.goodsid = b.goodsid
        where b.parentid = 0 and g.code = $1 and b.vsion is not distinct from $2
      union all
        select b.autoid, b.parentid, b.goodsid, b.vsion, b.qty, t.depth + 1
        from bom b join t on b.parentid = t.autoid
    )
    select t.autoid, t.parentid, t.goodsid, g.code, g.name, g.specs, t.vsion, t.qty
    from t left join l_goods g on g.goodsid = t.goodsid
    order by t.depth, t.autoid
$$;

-- Deletes a BOM head and every row below it.
create function delbom(autoid integer) returns void language sql as $$
    with recursive t as (
        select $1 as id
      union all
        select b.autoid from bom b join t on b.parentid = t.id
    )
    delete from bom where bom.autoid in (select id from t)
$$;

-- The staged bom_now rows become a new BOM: the row with parentid 999 its head, the others below it.
create function generatebom(id integer) returns void language plpgsql as $$
#variable_conflict use_column
declare
    v_head bom%rowtype;
begin
    insert into bom (parentid, item, goodsid, vsion, makecode, qty, nqty, dqty, price, materialprice, costprice,
                     remark1, remark2, remark3, remark4, remark5, remark6)
    select 0, item, goodsid, vsion, makecode, qty, nqty, dqty, price, materialprice, costprice,
           remark1, remark2, remark3, remark4, remark5, remark6
    from bom_now where parentid = 999
    returning * into v_head;
    insert into bom (parentid, item, goodsid, vsion, makecode, qty, nqty, dqty, price, materialprice, costprice,
                     remark1, remark2, remark3, remark4, remark5, remark6)
    select v_head.autoid, item, goodsid, v_head.vsion, makecode, qty, nqty, dqty, price, materialprice, costprice,
           remark1, remark2, remark3, remark4, remark5, remark6
    from bom_now where parentid <> 999;
    delete from bom_now;
end
$$;

create function deldetail(tablename text, autoid integer) returns void language plpgsql as $$
begin
    execute format('delete from %I where autoid = $1', $1) using $2;
end
$$;

-- A line of wh_order or wh_material can again be extended or generated, and deleted.
create function updateflg(tablename text, autoid integer) returns table(flg text) language plpgsql as $$
begin
    execute format('update %I set isextend = 0 where autoid = $1', $1) using $2;
    return query select 'success'::text;
end
$$;

create function checkorderitem(codeid integer) returns void language sql as $$
    update wh_ordercode set itemcount = (select count(*) from wh_order o where o.codeid = $1)
    where autoid = $1
$$;

-- Saves the order's current lines as its next change record.
create function addordernodes(codeid integer) returns table(flg text) language sql as $$
    insert into wh_node_order (orderitems, codeid, contract, "group", material, shorttext, componentno, componenttext,
                               childper, execqty, boxnumber, notes, vsion, isextend, ischange, remark, remark1, remark2)
    select (select coalesce(max(n.orderitems), 0) + 1 from wh_node_order n where n.codeid = $1),
           codeid, contract, "group", material, shorttext, componentno, componenttext,
           childper, execqty, boxnumber, notes, vsion, isextend, ischange, remark, remark1, remark2
    from wh_order where codeid = $1;
    select 'success'::text;
$$;

-- Switches an order back to one of its change records.
create function ordernodes(orderitems integer, autoid integer) returns table(flg text) language plpgsql as $$
#variable_conflict use_column
begin
    if not exists (select 1 from wh_node_order where orderitems = $1 and codeid = $2) then
        return query select '变更记录无明细'::text;
        return;
    end if;
    delete from wh_order where codeid = $2;
    insert into wh_order (codeid, contract, "group", material, shorttext, componentno, componenttext,
                          childper, execqty, boxnumber, notes, vsion, isextend, ischange, remark, remark1, remark2)
    select codeid, contract, "group", material, shorttext, componentno, componenttext,
           childper, execqty, boxnumber, notes, vsion, isextend, ischange, remark, remark1, remark2
    from wh_node_order where orderitems = $1 and codeid = $2 order by autoid;
    return query select 'success'::text;
end
$$;

-- Extends an order line through the BOM of its drawing number into material lines.
create function whextendbom(autoid integer) returns void language plpgsql as $$
#variable_conflict use_column
declare
    v_line wh_order%rowtype;
    v_goods l_goods%rowtype;
    v_head integer;
begin
    select * into v_line from wh_order where autoid = $1 and isextend = 0;
    if not found then return; end if;
    select * into v_goods from l_goods where enname = v_line.componentno order by goodsid limit 1;
    if not found then return; end if;
    select autoid into v_head from bom
    where parentid = 0 and goodsid = v_goods.goodsid and vsion is not distinct from v_line.vsion
    order by autoid limit 1;
    if v_head is null then return; end if;
    insert into wh_material (orderautoid, orderbillcode, ordercontract, ordercode, orderenname,
                             goodsid, code, name, specs, orderqty)
    with recursive t as (
        select b.autoid, b.goodsid, b.qty as factor from bom b where b.parentid = v_head
      union all
        select b.autoid, b.goodsid, t.factor * b.qty from bom b join t on b.parentid = t.autoid
    )
    select v_line.autoid, (select c.billcode from wh_ordercode c where c.autoid = v_line.codeid),
           v_line.contract, v_goods.code, v_line.componentno,
           t.goodsid, g.code, g.name, g.specs, (v_line.childper - v_line.execqty) * t.factor
    from t left join l_goods g on g.goodsid = t.goodsid
    where not exists (select 1 from bom x where x.parentid = t.autoid)
    order by t.autoid;
    update wh_order set isextend = 1, execqty = childper where autoid = $1;
end
$$;

-- Marks each staged line of the new order version as changed (1) or not (0).
create function whorderupdatev1(codeid integer) returns void language sql as $$
    update wh_now_order n set ischange = case when exists (
        select 1 from wh_order o
        where o.codeid = $1 and o.contract is not distinct from n.contract
          and o.material is not distinct from n.material and o.componentno is not distinct from n.componentno
          and o.boxnumber is not distinct from n.boxnumber and o.childper = n.childper) then 0 else 1 end
$$;

-- Applies the changed staged lines to the order, then empties the staging table.
create function whorderupdatesave(codeid integer) returns void language sql as $$
    update wh_order o set "group" = n."group", shorttext = n.shorttext, componenttext = n.componenttext,
           childper = n.childper, notes = n.notes, vsion = n.vsion, remark = n.remark,
           remark1 = n.remark1, remark2 = n.remark2, ischange = 1
    from wh_now_order n
    where n.ischange = 1 and o.codeid = $1 and o.contract is not distinct from n.contract
      and o.material is not distinct from n.material and o.componentno is not distinct from n.componentno
      and o.boxnumber is not distinct from n.boxnumber;
    insert into wh_order (codeid, contract, "group", material, shorttext, componentno, componenttext,
                          childper, boxnumber, notes, vsion, remark, remark1, remark2, ischange)
    select $1, n.contract, n."group", n.material, n.shorttext, n.componentno, n.componenttext,
           n.childper, n.boxnumber, n.notes, n.vsion, n.remark, n.remark1, n.remark2, 1
    from wh_now_order n
    where n.ischange = 1 and not exists (
        select 1 from wh_order o
        where o.codeid = $1 and o.contract is not distinct from n.contract
          and o.material is not distinct from n.material and o.componentno is not distinct from n.componentno
          and o.boxnumber is not distinct from n.boxnumber);
    delete from wh_now_order;
$$;

create function whorderupdate(codeid integer) returns void language plpgsql as $$
begin
    perform whorderupdatev1($1);
    perform whorderupdatesave($1);
end
$$;

-- Purchase orders, one for each trader, from the picked material lines not yet generated.
create function extendmaterial(merge integer) returns void language plpgsql as $$
#variable_conflict use_column
declare
    v_trader integer;
    v_billid integer;
    v_billcode text;
    v_prefix text := 'PO-' || to_char(now(), 'YYYYMMDD') || '-';
begin
    for v_trader in
        select distinct traderid from wh_material
        where isextend = 0 and autoid in (select autoid from wh_now_material) order by 1
    loop
        select coalesce(max(billid), 0) + 1 into v_billid from p_order;
        select v_prefix || lpad((coalesce(max(right(billcode, 4)::integer), 0) + 1)::text, 4, '0') into v_billcode
        from p_order where left(billcode, 12) = v_prefix;
        insert into p_order (billid, billcode, billdate, billstate, traderid)
        values (v_billid, v_billcode, now(), 0, v_trader);
        if $1 = 1 then
            insert into p_orderdetail (billid, itemno, goodsid, quantity, disc)
            select v_billid, row_number() over (order by min(autoid)), goodsid, sum(orderqty), 100
            from wh_material
            where isextend = 0 and autoid in (select autoid from wh_now_material) and traderid = v_trader
            group by goodsid;
        else
            insert into p_orderdetail (billid, itemno, goodsid, quantity, disc)
            select v_billid, row_number() over (order by autoid), goodsid, orderqty, 100
            from wh_material
            where isextend = 0 and autoid in (select autoid from wh_now_material) and traderid = v_trader;
        end if;
        update wh_material set isextend = 1, billcode = v_billcode
        where isextend = 0 and autoid in (select autoid from wh_now_material) and traderid = v_trader;
    end loop;
end
$$;

-- Open material lines take the trader of the newest generated line of the same goods.
create function generategoodstrader(id integer) returns table(flg text) language sql as $$
    update wh_material m set traderid = s.traderid, tradername = s.tradername
    from (select distinct on (goodsid) goodsid, traderid, tradername from wh_material
          where isextend = 1 order by goodsid, autoid desc) s
    where m.isextend = 0 and m.goodsid = s.goodsid;
    select 'success'::text;
$$;

-- Purchased quantities for each goods on orders between two days: still open (noqty) and received (qty).
create function porderstore(btime date, etime date)
returns table(code text, name text, specs text, noqty numeric, qty numeric) language sql as $$
    select g.code, g.name, g.specs,
           coalesce(sum(d.quantity) filter (where o.billstate = 0), 0),
           coalesce(sum(d.quantity) filter (where o.billstate = 1), 0)
    from p_order o
    join p_orderdetail d on d.billid = o.billid
    join l_goods g on g.goodsid = d.goodsid
    where o.billdate >= $1 and o.billdate < $2 + 1
    group by g.goodsid, g.code, g.name, g.specs
    order by g.code
$$;
